/*
 * Marker shapes: circle or square.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eMarkerShape
{
    Circle = 0,
    Square = 1,
}
