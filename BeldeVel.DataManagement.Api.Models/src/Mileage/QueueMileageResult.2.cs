/*
 * Wraps the outcome of trying to queue a mileage computation. The outcome uses the three-value
 * enum declared below; an unset Result reads as AddedToQueue, its value 0.
 */
namespace BeldeVel.DataManagement.Api.Models.Mileage;

public class QueueMileageResult
{
	public eMileageAddToQueueStatus Result { get; set; }

	public QueueMileageResult()
	{

	}

	public QueueMileageResult(eMileageAddToQueueStatus result)
	{
		Result = result;
	}
}

public enum eMileageAddToQueueStatus
{
	AddedToQueue,
	AlreadyInQueue,
	FailedToAddToQueue
}
