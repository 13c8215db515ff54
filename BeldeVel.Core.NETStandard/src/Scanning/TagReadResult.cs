namespace BeldeVel.Core.NETStandard.Scanning
{
  /// <summary>
  /// Contains the result of reading a tag
  /// </summary>
  public class TagReadResult
  {
    public TagReadResult(TidResult tidResult, string uII, string barcode, string userMemory)
    {
      TID = tidResult;
      UII = uII;
      Barcode = barcode;
      UserMemory = userMemory;
    }

    /// <summary>
    /// TID read off the tag.
    /// </summary>
    /// <value>
    /// null if not set; The TID.
    ///   </value>
    public TidResult TID { get; set; }

    /// <summary>
    /// UII (/Electronic Product Code(EPC)) read off the tag.
    /// </summary>
    /// <value>
    ///   <c>null</c> if not set; The UII.
    /// </value>
    public string UII { get; set; }

    /// <summary>
    /// User memory read off the tag, up to 64 Bytes.
    /// </summary>
    /// <value>
    /// null if not set; The user memory.
    ///   </value>
    public string UserMemory { get; set; }

    /// <summary>
    /// Barcode which was also scanned if read+scan mode option was chosen.
    /// </summary>
    /// <value>
    ///   <c>null</c> if not set; The barcode.
    /// </value>
    public string Barcode { get; set; }
  }
}
