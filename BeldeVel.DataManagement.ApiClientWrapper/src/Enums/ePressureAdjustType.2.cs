/*
 * Kind of pressure entry: cold, adjustment or measurement; Cold is 0, so it is the default.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum ePressureAdjustType
    {
        [Display(Name = "Cold")]
        Cold,
        [Display(Name = "Adjustment")]
        Adjustment,
        [Display(Name = "Measurement")]
        Measurement
    }
}
