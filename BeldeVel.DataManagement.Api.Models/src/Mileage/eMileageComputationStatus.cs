/*
 * Lists five computation states; InQueue is value 0, so an unset Status reads as InQueue.
 */
namespace BeldeVel.DataManagement.Api.Models.Mileage;

public enum eMileageComputationStatus
{
	InQueue,
	Completed,
	NotFound,
	Corrupted,
	Errored
}
