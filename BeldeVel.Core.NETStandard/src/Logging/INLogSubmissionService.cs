/*
 * Contract to schedule log submission and change the source identifier it uses.
 */
namespace BeldeVel.Core.NETStandard.Logging {
    public interface INLogSubmissionService {
        void ScheduleLogSubmission();
        void UpdateSourceID(string sourceId);
    }
}
