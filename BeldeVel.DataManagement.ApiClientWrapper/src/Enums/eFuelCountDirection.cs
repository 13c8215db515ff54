/*
 * Fuel count direction with Decreasing at 0 and Increasing at 1, and no Inherit choice.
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
