/*
 * Whether a quantity is a minimum or a maximum.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eQuantityType
{
    Min = 0,
    Max = 1,
}
