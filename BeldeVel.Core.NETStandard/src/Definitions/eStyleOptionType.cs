/*
 * Bit flags naming style options that can be combined. Each member is a distinct power of two, so
 * BackgroundColour | FontSize gives 1 + 16 = 17, and each bit can still be tested on its own.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.NETStandard.Definitions;

[Flags]
public enum eStyleOptionType
{
    [Display(Name = "Background Colour")]
    BackgroundColour = 1 << 0,

    [Display(Name = "Foreground Colour")]
    ForegroundColour = 1 << 1,

    [Display(Name = "Font Weight")]
    FontWeight = 1 << 2,

    [Display(Name = "Font Style")]
    FontStyle = 1 << 3,

    [Display(Name = "Font Size")]
    FontSize = 1 << 4,

    [Display(Name = "Read Only")]
    ReadOnly = 1 << 5,
}
