/*
 * Mileage lock mode: Auto is 0 and so the value of an unset field, Locked is 1 and Unlocked is 2.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eMileageLockMode
    {
        [Display(Name = "Auto")]
        Auto,
        [Display(Name = "Locked")]
        Locked,
        [Display(Name = "Unlocked")]
        Unlocked
    }
}
