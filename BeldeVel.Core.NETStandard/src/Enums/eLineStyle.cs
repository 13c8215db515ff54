/*
 * Line patterns with the same names and numbers as eDashStyle, so casting between the two keeps
 * each member.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eLineStyle
{
    None = 0,
    Solid = 1,
    Dash = 2,
    Dot = 3,
    DashDot = 4,
    DashDotDot = 5,
}
