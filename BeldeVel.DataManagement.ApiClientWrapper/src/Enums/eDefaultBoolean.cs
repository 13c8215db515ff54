/*
 * Three-state boolean with False 0, True 1 and Default 2, so an unset field is False rather than
 * Default.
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
