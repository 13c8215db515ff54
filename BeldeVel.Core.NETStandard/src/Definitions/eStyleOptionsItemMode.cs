/*
 * Bit flags for the source of a style value. None is 0, the empty set, while Constant |
 * BindingPath gives 1 + 4 = 5 with both sources marked.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.NETStandard.Definitions;

[Flags]
public enum eStyleOptionsItemMode
{
    [Display(Name = "None")]
    None = 0,

    [Display(Name = "Constant")]
    Constant = 1 << 0,

    [Display(Name = "Expression")]
    Expression = 1 << 1,

    [Display(Name = "Binding Path")]
    BindingPath = 1 << 2,

    [Display(Name = "Custom Property")]
    CustomProperty = 1 << 3,

    [Display(Name = "Theme Resource")]
    ThemeResource = 1 << 4,
}
