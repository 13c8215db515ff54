/*
 * Choice between reading only a tag's UII or all of its data.
 */
namespace BeldeVel.Core.NETStandard.Scanning {
    public enum eRfidReadModeOptions {
        UiiOnly,
        All
    }
}
