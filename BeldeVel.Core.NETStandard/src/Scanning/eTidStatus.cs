/*
 * Result codes for a TID check: valid, too long, too short or empty.
 */
namespace  BeldeVel.Core.NETStandard.Scanning {
    public enum eTidStatus {
        VALID,
        TOO_LONG,
        TOO_SHORT,
        EMPTY
    }
}
