/*
 * Outcome of a client socket request, which tells a failed request apart from one that never
 * connected.
 */
namespace BeldeVel.Core.NETStandard.Communication;

public enum eClientSocketRequestResultState
{
    Completed,
    Failed,
    CouldNotConnect,
}
