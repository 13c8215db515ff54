/*
 * Describes one car by its identifier and number, with its drivers. The constructor stores the
 * caller's driver list itself, not a copy.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class CarInfo
{
    public CarInfo(string carId, string carNumber, List<DriverInfo> drivers)
    {
        CarId = carId;
        CarNumber = carNumber;
        Drivers = drivers;
    }

    public string CarId { get; set; }

    public string CarNumber { get; set; }

    public List<DriverInfo> Drivers { get; set; }
}
