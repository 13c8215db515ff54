/*
 * Outcome codes passed to the transfer completion callbacks.
 */
namespace BeldeVel.Core.NETStandard.Http {
    public enum eTransferCompletedStatus {
        Success,
        Error,
        Cancel,
        Failed
    }
}
