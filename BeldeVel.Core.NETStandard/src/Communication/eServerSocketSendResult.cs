/*
 * Result of a server send, including the case where no matching client was found.
 */
namespace BeldeVel.Core.NETStandard.Communication;

public enum eServerSocketSendResult
{
    Success = 0,
    UnknownFailure = 1,
    NoClientFound = 2,
}
