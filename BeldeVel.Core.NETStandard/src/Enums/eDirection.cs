/*
 * Four directions, numbered 0 to 3.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eDirection
{
    Up = 0,
    Down = 1,
    Left = 2,
    Right = 3,
}
