/*
 * Holds the fields shared by mileage results: retrieval instant, account, computation status and
 * data version. It also offers an age check against Clock.Now.
 */
using System;
using BeldeVel.Core.Helpers;
using NodaTime;

namespace BeldeVel.DataManagement.Api.Models.Mileage
{
    public class BaseMileagesResult
    {
        public eMileageComputationStatus Status { get; set; } = eMileageComputationStatus.Completed;

        protected BaseMileagesResult() { }
        protected BaseMileagesResult(Instant retrievedAt, string accountId, eMileageComputationStatus status, string version)
        {
            RetrievedAt = retrievedAt;
            AccountId = accountId;
            Status = status;
            Version = version;
        }

        public Instant RetrievedAt { get; set; }
        public string AccountId { get; set; }
        public string Version { get; set; }


        public (bool Outdated, Duration Difference) AreCachedMileagesOutdated()
            => AreCachedMileagesOutdated(Duration.FromDays(5));
        public (bool Outdated, Duration Difference) AreCachedMileagesOutdated(Duration threshold)
        {
            var diff = Clock.Now() - RetrievedAt;

            // The result is outdated only when the age is strictly greater than the threshold.
            // Retrieved six days ago with the default gives (true, six days); exactly five days
            // gives false.
            return (diff > threshold, diff);
        }
    }
}
