/*
 * Direction a fuel count moves; Decreasing is 0, so it is the default value.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eFuelCountDirection
    {
        [Display(Name = "Decreasing")]
        Decreasing,
        [Display(Name = "Increasing")]
        Increasing
    }
}
