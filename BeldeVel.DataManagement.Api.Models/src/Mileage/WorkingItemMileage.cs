/*
 * Holds the mutable mileage of one item, with its session-car records in a keyed dictionary.
 * Results from several sources are merged into it with Add and copied with Clone, and
 * ToItemMileage flattens it into an ItemMileage. Equals and GetHashCode both walk the dictionary
 * in key order, so two instances whose entries were inserted in different orders still compare
 * equal and hash alike. The first two constructors leave SessionCars null, so it must be assigned
 * before Add, Clone, ToItemMileage, Equals or GetHashCode is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BeldeVel.DataManagement.Api.Models.Mileage
{
    public class WorkingItemMileage : BaseItemMileage
    {
        public WorkingItemMileage()
        {
        }

        public WorkingItemMileage(string id)
        {
            Id = id;
        }

        public WorkingItemMileage(string id, string name, MileageRecord initial, MileageRecord total, Dictionary<string, MileageRecordOfSessionCar> sessionCars) : base(id, name, initial, total)
        {
            SessionCars = sessionCars;
        }

        public Dictionary<string, MileageRecordOfSessionCar> SessionCars { get; set; }



        public ItemMileage ToItemMileage()
        {
            // Only the dictionary values are passed on, so the session-car keys are dropped.
            return new ItemMileage(Id, Name, Initial, Total, [.. SessionCars.Select(x => x.Value)]);
        }

        public WorkingItemMileage Clone()
        {
            // The copy gets a new dictionary holding cloned values. Initial is rebuilt with false,
            // while Total keeps its own IsPredictive flag.
            return new WorkingItemMileage(
                Id,
                Name,
                MileageRecord.From(Initial, false),
                MileageRecord.From(Total, Total.IsPredictive),
                SessionCars.ToDictionary(x => x.Key, x => x.Value.Clone())
            );
        }
        /// <summary>
        /// Initial and Total are combined in place. A session car whose key already exists is added
        /// into that record; a new key gets a clone of toAdd's record rather than the same object.
        /// </summary>
        public void Add(WorkingItemMileage toAdd)
        {
            Initial.Add(toAdd.Initial);
            Total.Add(toAdd.Total);

            foreach (var kvp in toAdd.SessionCars)
            {
                if (SessionCars.TryGetValue(kvp.Key, out var existing))
                    existing.Add(kvp.Value);

                else
                    SessionCars.Add(kvp.Key, kvp.Value.Clone());
            }
        }
        public override bool Equals(object? obj)
        {
            if (obj is not WorkingItemMileage other) return false;

            // The sorted key/value sequences are compared pair by pair, so both the keys and the
            // session-car values must match.
            return Id == other.Id &&
                   Name == other.Name &&
                   Initial.Equals(other.Initial) &&
                   Total.Equals(other.Total) &&
                   SessionCars.OrderBy(kvp => kvp.Key).SequenceEqual(other.SessionCars.OrderBy(kvp => kvp.Key));
        }

        public override int GetHashCode()
        {
            HashCode hash = new();
            hash.Add(Id);
            hash.Add(Name);
            hash.Add(Initial);
            hash.Add(Total);

            // Order the dictionary entries to ensure consistent hash code
            foreach (var kvp in SessionCars.OrderBy(kvp => kvp.Key))
                hash.Add(kvp);

            return hash.ToHashCode();
        }
    }
}
