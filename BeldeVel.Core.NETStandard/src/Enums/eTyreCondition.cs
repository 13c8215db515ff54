using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.NETStandard.Enums;

/// <summary>
/// Tyre states with display names; the explicit numbers keep stored values fixed, with Scrubbed at
/// 3 after Scrap at 2.
/// </summary>
public enum eTyreCondition
{
    [Display(Name = "New")]
    New = 0,

    [Display(Name = "Used")]
    Used = 1,

    [Display(Name = "Scrap")]
    Scrap = 2,

    [Display(Name = "Scrubbed")]
    Scrubbed = 3,
}
