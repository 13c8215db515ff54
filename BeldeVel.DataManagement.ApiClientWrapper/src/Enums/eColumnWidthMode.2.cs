/*
 * Whether a column width is absolute or relative; Absolute is 0, so it is the default.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eColumnWidthMode
    {
        [Display(Name = "Absolute")]
        Absolute,
        [Display(Name = "Relative")]
        Relative
    }
}
