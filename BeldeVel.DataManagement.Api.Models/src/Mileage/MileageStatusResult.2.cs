/*
 * Pairs a computation status with a version string whose default equals MileageSettings.Version
 * but is written as a separate literal.
 */
namespace BeldeVel.DataManagement.Api.Models.Mileage;

public class MileageStatusResult
{
	public string Version { get; set; } = "1.0.1";
	public eMileageComputationStatus Status { get; set; }
	
	public MileageStatusResult()
	{
	}

	public MileageStatusResult(eMileageComputationStatus status)
	{
		Status = status;
	}
}
