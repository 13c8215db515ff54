/*
 * Front, rear or all brake sets, each with a Display label; All is last, so its underlying value
 * is 2.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eBrakeSetPosition
    {
        [Display(Name = "Front")]
        Front,
        [Display(Name = "Rear")]
        Rear,
        [Display(Name = "All")]
        All
    }
}
