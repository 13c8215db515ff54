/*
 * Image placement: left, top, right, bottom or centered.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eImageOrientation
{
    ImageToLeft = 0,
    ImageOnTop = 1,
    ImageToRight = 2,
    ImageOnBottom = 3,
    ImageCentered = 4,
}
