/*
 * eFuelCountDirection with Inherit placed first at 0, which shifts Decreasing to 1 and Increasing
 * to 2, so numbers differ between the two.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eOptionalFuelCountDirection
    {
        [Display(Name = "Inherit")]
        Inherit,
        [Display(Name = "Decreasing")]
        Decreasing,
        [Display(Name = "Increasing")]
        Increasing
    }
}
