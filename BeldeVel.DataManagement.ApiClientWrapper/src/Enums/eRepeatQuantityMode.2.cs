/*
 * Repeat quantity is either databound or fixed; Databound is 0, so it is the default.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eRepeatQuantityMode
    {
        [Display(Name = "Databound")]
        Databound,
        [Display(Name = "Fixed")]
        Fixed
    }
}
