/*
 * Plain data holder for one driver: an identifier, a display name, and first and last names. All
 * are set by the constructor and can be changed freely afterwards.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class DriverInfo
{
    public DriverInfo(string driverId, string displayName, string firstName, string lastName)
    {
        DriverId = driverId;
        DisplayName = displayName;
        FirstName = firstName;
        LastName = lastName;
    }

    public string DriverId { get; set; }

    public string DisplayName { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }
}
