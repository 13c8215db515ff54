/*
 * Holds the in-progress form of a mileage result, keeping part and assembly-iteration mileages in
 * keyed dictionaries so entries can be found and merged while computing.
 */
using System.Collections.Generic;
using BeldeVel.Core.Helpers;

namespace BeldeVel.DataManagement.Api.Models.Mileage
{
    public class WorkingMileagesResult : BaseMileagesResult
    {
        public WorkingMileagesResult()
        {
        }

        /// <summary>
        /// Stamps the current instant, the InQueue status and the current MileageSettings.Version.
        /// </summary>
        public WorkingMileagesResult(string accountId)
            : base(Clock.Now(), accountId, eMileageComputationStatus.InQueue, Mileage.MileageSettings.Version)
        {
        }
        public WorkingMileagesResult(Dictionary<string, WorkingItemMileage> partItemMileages, Dictionary<string, WorkingItemMileage> assemblyIterationMileages, NodaTime.Instant retrievedAt, string accountId, eMileageComputationStatus status, string version)
            : base(retrievedAt, accountId, status, version)
        {
            // The given dictionaries are stored as is, not copied.
            PartItemMileages = partItemMileages;
            AssemblyIterationMileages = assemblyIterationMileages;
        }

        public Dictionary<string, WorkingItemMileage> PartItemMileages { get; set; } = [];
        public Dictionary<string, WorkingItemMileage> AssemblyIterationMileages { get; set; } = [];
    }
}
