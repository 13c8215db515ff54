/*
 * Sources for a background, each with a display name. Unlike eStyleOptionsItemMode these are not
 * flags: CustomColour | CustomExpression gives 3, which reads as BindingPath, so only one option
 * applies at a time.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.NETStandard.Enums;

public enum eBackgroundOption
{
    [Display(Name = "None")]
    None = 0,

    [Display(Name = "Custom Colour")]
    CustomColour = 1,

    [Display(Name = "Custom Expression")]
    CustomExpression = 2,

    [Display(Name = "Binding Path")]
    BindingPath = 3,

    [Display(Name = "Custom Property")]
    CustomProperty = 4,
}
