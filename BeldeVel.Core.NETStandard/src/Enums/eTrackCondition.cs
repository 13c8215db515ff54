using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.NETStandard.Enums;

/// <summary>
/// Track conditions with display names. The numbers are explicit but not ordered by grip or
/// wetness: Wet is 2, Good is 5 and Bad is 6, so sorting by value does not rank conditions.
/// </summary>
public enum eTrackCondition
{
    [Display(Name = "Green")]
    Green = 0,

    [Display(Name = "Dirty")]
    Dirty = 1,

    [Display(Name = "Wet")]
    Wet = 2,

    [Display(Name = "Damp")]
    Damp = 3,

    [Display(Name = "Drying")]
    Drying = 4,

    [Display(Name = "Good")]
    Good = 5,

    [Display(Name = "Crap :)")]
    Bad = 6,

    [Display(Name = "Okay")]
    Okay = 7,
}
