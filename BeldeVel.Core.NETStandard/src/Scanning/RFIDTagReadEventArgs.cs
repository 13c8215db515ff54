/*
 * Event args carrying one RFID tag read result for subscribers.
 */
namespace BeldeVel.Core.NETStandard.Scanning
{
  public class RFIDTagReadEventArgs : EventArgs
  {
    public TagReadResult TagReadResult { get; set; }
  }
}
