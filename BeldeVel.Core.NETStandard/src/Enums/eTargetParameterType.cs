/*
 * Target parameter kinds: double, string or math channel.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eTargetParameterType
{
    Double = 0,
    String = 1,
    MathChannel = 2,
}
