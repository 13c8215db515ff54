/*
 * Property kinds with display names; plain values, not flags, so each value names exactly one
 * kind, and no member uses the value 2.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.Enums
{
    public enum ePropertyType
    {
        [Display(Name = "Double")]
        Double = 0,

        [Display(Name = "Text")]
        Text = 1,
        

        [Display(Name = "Date Time")]
        DateTime = 3,

        [Display(Name = "Boolean")]
        Boolean = 4,

        [Display(Name = "Enum")]
        Enum = 5,

        [Display(Name = "Integer")]
        Integer = 6,

        [Display(Name = "Part")]
        Part = 7,

        [Display(Name = "Assembly")]
        Assembly = 8
    }


}
