/*
 * Scanning method: RFID or barcode.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eScanMode
{
    RFID = 0,
    Barcode = 1,
}
