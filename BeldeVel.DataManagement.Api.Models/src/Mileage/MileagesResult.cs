/*
 * Holds the finished, serialisable mileage result. It is built from a WorkingMileagesResult by
 * flattening each dictionary into a list of ItemMileage. InitializeLookups then builds id-keyed
 * frozen dictionaries for fast access, and those lookups are excluded from JSON.
 */
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using NodaTime;

namespace BeldeVel.DataManagement.Api.Models.Mileage
{
    public partial class MileagesResult : BaseMileagesResult
    {
        public List<ItemMileage> PartItemMileages { get; set; } = [];
        public List<ItemMileage> AssemblyIterationMileages { get; set; } = [];

        public MileagesResult() { }
        public MileagesResult(WorkingMileagesResult workingResult, Instant retrievedAt, string accountId, eMileageComputationStatus status, string version)
            : base(retrievedAt, accountId, status, version)
        {
            PartItemMileages = [.. workingResult.PartItemMileages.Select(x => x.Value.ToItemMileage())];
            AssemblyIterationMileages = [.. workingResult.AssemblyIterationMileages.Select(x => x.Value.ToItemMileage())];
        }


        /// <summary>
        /// ToFrozenDictionary throws if two items share an Id. After clearing, the lookups are the
        /// only copy of the data, and a second call would replace them with empty ones.
        /// </summary>
        public void InitializeLookups(bool clearLists)
        {
            PartItemMileagesLookup = PartItemMileages.ToFrozenDictionary(x => x.Id, x => x);
            AssemblyIterationMileagesLookup = AssemblyIterationMileages.ToFrozenDictionary(x => x.Id, x => x);

            if (clearLists)
            {
                PartItemMileages.Clear();
                AssemblyIterationMileages.Clear();
            }
        }

        [JsonIgnore]
        public IReadOnlyDictionary<string, ItemMileage>? PartItemMileagesLookup { get; set; }
        [JsonIgnore]
        public IReadOnlyDictionary<string, ItemMileage>? AssemblyIterationMileagesLookup { get; set; }


        [JsonIgnore]
        public DateTime? LastMileagePullDate { get; set; }
    }
}
