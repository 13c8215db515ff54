/*
 * Dash patterns for drawing, with None as zero.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eDashStyle
{
    None = 0,
    Solid = 1,
    Dash = 2,
    Dot = 3,
    DashDot = 4,
    DashDotDot = 5,
}
