namespace BeldeVel.Core.NETStandard.Scanning
{
  /// <summary>
  /// Class containing the various options for starting a single read.
  /// </summary>
  public class StartSingleReadOptions
  {

    /// <summary>
    /// What type of RFID Read mode should be performed.
    /// </summary>
    public eRfidReadModeOptions RfidReadModeOption { get; }

    /// <summary>
    /// Should the "fancy" audio feedback be used. This amounts to 'beeps' to let the user know the scan was successful.
    /// </summary>
    public bool PlaySounds { get; }

    /// <summary>
    /// Empty constructor which uses:
    ///  - ReadModeOption.All
    ///  -  Fancy audio feedback so PlaySounds = true.
    /// </summary>
    public StartSingleReadOptions()
    {
      RfidReadModeOption = eRfidReadModeOptions.All;
      PlaySounds = true;
    }

    public StartSingleReadOptions(eRfidReadModeOptions rfidReadModeOption, bool playSounds)
    {
      RfidReadModeOption = rfidReadModeOption;
      PlaySounds = playSounds;
    }
  }
}
