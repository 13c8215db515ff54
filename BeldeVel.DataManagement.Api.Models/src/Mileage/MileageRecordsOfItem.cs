/*
 * Mileage of one item, identified by id and name, with an initial record, a total record and, in
 * the derived class, a list of per-session-car records. ItemMileage defines value equality over
 * all of these, comparing the session list in order, and hashes the same parts in the same order.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace BeldeVel.DataManagement.Api.Models.Mileage {

    public class BaseItemMileage {
        public BaseItemMileage() {
            
        }

        public BaseItemMileage(string id, string name, MileageRecord initial, MileageRecord total) {
            Id = id;
            Name = name;
            Initial = initial;
            Total = total;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public MileageRecord Initial { get; set; }
        public MileageRecord Total { get; set; }
    }

    public class ItemMileage : BaseItemMileage {
        public ItemMileage() {
            
        }

        public ItemMileage(string id, string name, MileageRecord initial, MileageRecord total, List<MileageRecordOfSessionCar> sessionCars) : base(id, name, initial, total) {
            SessionCars = sessionCars;
        }

        public List<MileageRecordOfSessionCar> SessionCars { get; set; }

        /// <summary>
        /// Initial and Total are compared with MileageRecord.Equals. SessionCars must match element
        /// by element in the same order, so the same records in a swapped order are not equal.
        /// </summary>
        public override bool Equals(object obj) {
            return obj is ItemMileage mileage &&
                   Id == mileage.Id &&
                   Name == mileage.Name &&
                   Equals(Initial, mileage.Initial) &&
                   Equals(Total, mileage.Total) &&
                   (SessionCars == null ? mileage.SessionCars == null : mileage.SessionCars != null && SessionCars.SequenceEqual(mileage.SessionCars));
        }

        public override int GetHashCode() {
            HashCode hash = new HashCode();

            hash.Add(Id);
            hash.Add(Name);
            hash.Add(Initial);
            hash.Add(Total);

            // Each session car is added in list order, matching the order-sensitive equality.
            foreach(var sessionCar in SessionCars ?? Enumerable.Empty<MileageRecordOfSessionCar>()) {
                hash.Add(sessionCar);
            }
            return hash.ToHashCode();
        }
    }
}
