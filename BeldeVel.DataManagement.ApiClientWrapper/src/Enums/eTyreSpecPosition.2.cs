/*
 * Tyre spec position where All comes first at 0 and is labelled Front/Rear, unlike the brake
 * enums, which put All last at 2.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eTyreSpecPosition
    {
        [Display(Name = "Front/Rear")]
        All,
        [Display(Name = "Front")]
        Front,
        [Display(Name = "Rear")]
        Rear
    }
}
