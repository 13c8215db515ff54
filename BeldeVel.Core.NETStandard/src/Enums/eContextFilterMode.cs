/*
 * Whether the context is filtered or global.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eContextFilterMode
{
    Filtered = 0,
    Global = 1,
}
