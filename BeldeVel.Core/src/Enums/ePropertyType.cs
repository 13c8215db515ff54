/*
 * Kinds of property value with display names. The numbers are explicit and 2 is unused, and
 * ToStringInvariant writes enums as these numbers, e.g. Boolean as "4".
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.Enums;

public enum ePropertyType
{
    [Display(Name = "Double")]              Double = 0,
    [Display(Name = "Text")]                Text = 1,
    [Display(Name = "Date Time")]           DateTime = 3,
    [Display(Name = "Boolean")]             Boolean = 4,
    [Display(Name = "Enum")]                Enum = 5,
    [Display(Name = "Integer")]             Integer = 6,
    [Display(Name = "Part")]                Part = 7,
    [Display(Name = "Assembly")]            Assembly = 8
}
