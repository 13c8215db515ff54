/*
 * Defines the states of a mileage computation and a status report that carries the state, data
 * version and event progress counts.
 */
namespace BeldeVel.DataManagement.Api.Models.Mileage
{
    public enum eMileageComputationStatus
    {
        /// <summary>
        /// Also for if not yet queued.
        /// </summary>
        InQueue,
        /// <summary>
        /// Everything is fine. Computation was done, or not needed.
        /// </summary>
        Completed,
        /// <summary>
        /// No mileages file was found, likely removed due to being outdated.
        /// </summary>
        NotFound,
        /// <summary>
        /// Something went VERY wrong and the file is corrupted or unreadable.
        /// </summary>
        Corrupted,
        /// <summary>
        /// Computation finished but some errors arised and their status status hasn't been restored.
        /// </summary>
        Errored,
        /// <summary>
        /// The computation is currently underway.
        /// </summary>
        InProgress
    }



    public class MileageStatusResult
    {
        /// <summary>
        /// Defaults to the current settings version, so a new report carries the running version
        /// unless it is overwritten.
        /// </summary>
        public string Version { get; set; } = MileageSettings.Version;


        public MileageStatusResult() { }
        public MileageStatusResult(eMileageComputationStatus status)
        {
            Status = status;
        }


        /// <summary>
        /// With the parameterless constructor this is InQueue, the zero value, whereas
        /// BaseMileagesResult defaults to Completed.
        /// </summary>
        public eMileageComputationStatus Status { get; set; }

        /// <summary>
        /// Nothing here keeps CompletedEvents at or below TotalEvents, and a ratio needs
        /// TotalEvents to be non-zero.
        /// </summary>
        public int CompletedEvents { get; set; }
        public int TotalEvents { get; set; }
    }
}
