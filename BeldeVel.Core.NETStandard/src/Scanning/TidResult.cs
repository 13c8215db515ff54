/*
 * Holds a TID string with its validation status and turns the status into a user-facing sentence.
 */
namespace BeldeVel.Core.NETStandard.Scanning
{
  /// <summary>
  /// Contains the result of scanning a TID tag on the tyre.
  /// </summary>
  public class TidResult
  {
    public string Tid { get; set; }

    public eTidStatus TidStatus { get; set; }

    /// <summary>
    /// Gets the TID status message.
    /// </summary>
    /// <returns></returns>
    public string GetTidStatusMessage()
    {
      // Any status without a case below returns this empty string rather than a message, so
      // callers should expect an empty result.
      var tidInfo = String.Empty;

      switch (TidStatus)
      {
        case eTidStatus.VALID:
          tidInfo = "The TID from the scanned tyre was valid.";
          break;
        case eTidStatus.EMPTY:
          tidInfo = "The TID from the scanned tyre was empty.";
          break;
        case eTidStatus.TOO_LONG:
          tidInfo = "The TID from the scanned tyre was too long. (must be 24 characters)";
          break;
        case eTidStatus.TOO_SHORT:
          tidInfo = "The TID from the scanned tyre was too short. (must be 24 characters)";
          break;
      }

      return tidInfo;
    }

    public TidResult(eTidStatus status, string tid)
    {
      TidStatus = status;
      Tid = tid;
    }

    /// <summary>
    /// Leaves Tid null and TidStatus at the enum's default value until the properties are set.
    /// </summary>
    public TidResult()
    {
    }
  }
}
