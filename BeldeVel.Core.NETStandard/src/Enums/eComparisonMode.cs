/*
 * Comparison direction, greater than or less than, each with a display name.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.NETStandard.Enums;

public enum eComparisonMode
{
    [Display(Name = "Greater Than")]
    GreaterThan = 0,

    [Display(Name = "Less Than")]
    LessThan = 1,
}
