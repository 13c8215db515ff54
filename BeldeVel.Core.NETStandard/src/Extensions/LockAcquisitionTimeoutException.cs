/*
 * An Exception subclass whose one constructor passes a message to the base.
 */
namespace BeldeVel.Core.NETStandard.Extensions;

public class LockAcquisitionTimeoutException
    : Exception
{
    public LockAcquisitionTimeoutException(string message)
        : base(message) { }
}
