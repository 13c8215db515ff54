/*
 * Three-state boolean with Default beside True and False; False is 0, so an unset field reads
 * False, not Default.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eDefaultBoolean
    {
        [Display(Name = "False")]
        False,
        [Display(Name = "True")]
        True,
        [Display(Name = "Default")]
        Default
    }
}
