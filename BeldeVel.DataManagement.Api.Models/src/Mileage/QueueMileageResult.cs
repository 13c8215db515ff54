/*
 * Reports what happened when a mileage computation was asked to be queued, wrapping one
 * eMileageAddToQueueStatus.
 */
namespace BeldeVel.DataManagement.Api.Models.Mileage
{
    public enum eMileageAddToQueueStatus
    {
        AddedToQueue,
        AlreadyInQueue,
        FailedToAddToQueue,
        UpdatedQueuedComputation,
        ComputationAlreadyBegan,
        CannotUpdateOngoingComputation,
    }


    public class QueueMileageResult
    {
        public QueueMileageResult() { }
        public QueueMileageResult(eMileageAddToQueueStatus result)
        {
            Result = result;
        }

        /// <summary>
        /// With the parameterless constructor this stays AddedToQueue, the enum's zero value.
        /// </summary>
        public eMileageAddToQueueStatus Result { get; set; }
    }
}
