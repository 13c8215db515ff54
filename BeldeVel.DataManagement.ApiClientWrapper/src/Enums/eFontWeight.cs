/*
 * Font weights as labelled choices, numbered by position rather than by heaviness: Normal 0, Thin
 * 1, Bold 2, SemiBold 3.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eFontWeight
    {
        [Display(Name = "Normal")]
        Normal,
        [Display(Name = "Thin")]
        Thin,
        [Display(Name = "Bold")]
        Bold,
        [Display(Name = "SemiBold")]
        SemiBold
    }
}
