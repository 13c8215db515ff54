namespace BeldeVel.Core.NETStandard.Scanning
{
  /// <summary>
  /// Event args used for the barcode scanning event. Contains the read barcode.
  /// </summary>
  public class BarcodeScannedEventArgs : EventArgs
  {
    public BarcodeScannedEventArgs(string barcode)
    {
      Barcode = barcode;
    }

    /// <summary>
    /// The readers read barcode.
    /// </summary>
    /// <value>
    ///   <c>null</c> if not set; the read barcode.
    /// </value>
    public string Barcode { get; set; }
  }
}
