/*
 * Two heartbeat modes: constant, or dependent on the client.
 */
namespace BeldeVel.Core.NETStandard.Communication;

public enum eHeartbeatMode
{
    Constant,
    ClientDependent,
}
