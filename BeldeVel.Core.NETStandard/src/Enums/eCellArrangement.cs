/*
 * How a cell lays out its editors, each with a display name: one editor, two split front/rear or
 * left/right, or four corners.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.NETStandard.Enums;

public enum eCellArrangement
{
    [Display(Name = "Default (One Editor)")]
    OneEditor = 0,

    [Display(Name = "Two Editors (Front/Rear)")]
    TwoEditorsFrontRear = 1,

    [Display(Name = "Two Editors (Left/Right)")]
    TwoEditorsLeftRight = 2,

    [Display(Name = "Four Editors (4 Corners)")]
    FourEditors = 3,
}
