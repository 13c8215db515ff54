/*
 * Exposes the mileage version string as a compile-time constant.
 */
namespace BeldeVel.DataManagement.Api.Models.Mileage;

public class MileageSettings
{
	public const string Version = "1.0.1";
}
