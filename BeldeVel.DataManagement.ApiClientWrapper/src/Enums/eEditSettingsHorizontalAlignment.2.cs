/*
 * Horizontal alignment for edit settings, each with a Display label; Center is 0, so a zero or
 * unset value means Center, and Default is last at 4.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eEditSettingsHorizontalAlignment
    {
        [Display(Name = "Center")]
        Center,
        [Display(Name = "Left")]
        Left,
        [Display(Name = "Right")]
        Right,
        [Display(Name = "Stretch")]
        Stretch,
        [Display(Name = "Default")]
        Default
    }                                     
}
