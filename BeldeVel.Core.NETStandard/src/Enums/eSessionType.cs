/*
 * Session types with display names; Practice is displayed as "Free Practice", so its member name
 * and display name differ. The numbers are explicit, so stored values stay fixed if members are
 * reordered.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.NETStandard.Enums;

public enum eSessionType
{
    [Display(Name = "Free Practice")]
    Practice = 0,

    [Display(Name = "Qualifying")]
    Qualifying = 1,

    [Display(Name = "Warm Up")]
    WarmUp = 2,

    [Display(Name = "Race")]
    Race = 3,

    [Display(Name = "Test")]
    Test = 4,

    [Display(Name = "Rollout")]
    Rollout = 5,

    [Display(Name = "Other")]
    Other = 6,

    [Display(Name = "Simulator")]
    Simulator = 7,
}
