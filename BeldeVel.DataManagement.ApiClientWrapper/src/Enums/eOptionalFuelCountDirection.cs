/*
 * Fuel count direction plus Inherit at 0, which moves Decreasing to 1 and Increasing to 2, unlike
 * eFuelCountDirection.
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
