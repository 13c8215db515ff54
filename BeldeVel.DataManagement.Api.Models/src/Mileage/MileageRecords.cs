/*
 * Mileage totals as laps, distance in meters and hours used, plus a predictive flag. The base
 * record can add another record into itself and be copied with its own flag or a new one.
 * Subclasses add, level by level, the event id and end time, then the car id and number, then the
 * session id. The base equality covers only the four figures, while the session-car level compares
 * and hashes every field and can clone itself.
 */
using NodaTime;
using System;
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models.Mileage {
    public class MileageRecord {
        public MileageRecord() {
            
        }

        public MileageRecord(double numberOfLaps, double mileageMeters, double timeUsedHours, bool isPredictive) {
            NumberOfLaps = numberOfLaps;
            MileageMeters = mileageMeters;
            TimeUsedHours = timeUsedHours;
            IsPredictive = isPredictive;
        }

        public double NumberOfLaps { get; set; } = 0;
        //SI-convention length measure
        public double MileageMeters { get; set; } = 0;
        public double TimeUsedHours { get; set; } = 0;

        public bool IsPredictive { get; set; } = false;

        /// <summary>
        /// Adds the three figures of toAdd into this record in place. IsPredictive keeps its value,
        /// and toAdd must not be null. Example: 10 laps, 50000 m, 0.5 h plus 5 laps, 25000 m, 0.25
        /// h gives 15 laps, 75000 m, 0.75 h.
        /// </summary>
        public void Add(MileageRecord toAdd) {
            NumberOfLaps += toAdd.NumberOfLaps;
            MileageMeters += toAdd.MileageMeters;
            TimeUsedHours += toAdd.TimeUsedHours;
        }

        /// <summary>
        /// Copies the record and keeps the source flag. The result is always a plain MileageRecord,
        /// so any event, car or session fields of a subclass are dropped.
        /// </summary>
        public static MileageRecord From(MileageRecord aRecord) {
            return From(aRecord, aRecord.IsPredictive);
        }

        /// <summary>
        /// Same copy, but with the flag replaced by isPredictive.
        /// </summary>
        public static MileageRecord From(MileageRecord aRecord, bool isPredictive) {
            return new MileageRecord(aRecord.NumberOfLaps, aRecord.MileageMeters, aRecord.TimeUsedHours, isPredictive);
        }

        /// <summary>
        /// Compares the four figures with exact double equality, so 0.1 + 0.2 laps does not equal
        /// 0.3 laps. The event and event-car records inherit this and do not compare their ids.
        /// </summary>
        public override bool Equals(object obj) {
            return obj is MileageRecord record &&
                   NumberOfLaps == record.NumberOfLaps &&
                   MileageMeters == record.MileageMeters &&
                   TimeUsedHours == record.TimeUsedHours &&
                   IsPredictive == record.IsPredictive;
        }

        /// <summary>
        /// Hashes the same four fields that Equals compares, so equal records hash alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(NumberOfLaps, MileageMeters, TimeUsedHours, IsPredictive);
    }

    public class MileageRecordOfEvent : MileageRecord {
        public MileageRecordOfEvent() {
            
        }

        public MileageRecordOfEvent(string eventId, Instant? endDate, double numberOfLaps, double mileageMeters, double timeUsedHours, bool isPredictive) : base(numberOfLaps, mileageMeters, timeUsedHours, isPredictive) {
            EventId = eventId;
            EndDate = endDate;
        }

        public string EventId { get; set; }
        public Instant? EndDate { get; set; }
    }

    public class MileageRecordOfEventCar : MileageRecordOfEvent {
        public MileageRecordOfEventCar() {
            
        }

        public MileageRecordOfEventCar(string carId, string carNumber, string eventId, Instant? endDate, double numberOfLaps, double mileageMeters, double timeUsedHours, bool isPredictive) : base(eventId, endDate, numberOfLaps, mileageMeters, timeUsedHours, isPredictive) {
            CarId = carId;
            CarNumber = carNumber;
        }

        public string CarId { get; set; }
        public string CarNumber { get; set; }

    }

    public class MileageRecordOfSessionCar : MileageRecordOfEventCar {
        public MileageRecordOfSessionCar() {
            
        }

        /// <summary>
        /// Unpacks record's four values into the main constructor. record is dereferenced, so it
        /// must not be null.
        /// </summary>
        public MileageRecordOfSessionCar(string sessionId, string carId, string carNumber, string eventId, Instant? endDate, MileageRecord record) : this(sessionId, carId, carNumber, eventId, endDate, record.NumberOfLaps, record.MileageMeters, record.TimeUsedHours, record.IsPredictive) {
        }

        public MileageRecordOfSessionCar(string sessionId, string carId, string carNumber, string eventId, Instant? endDate, double numberOfLaps, double mileageMeters, double timeUsedHours, bool isPredictive) : base(carId, carNumber, eventId, endDate, numberOfLaps, mileageMeters, timeUsedHours, isPredictive) {
            SessionId = sessionId;
        }

        public string SessionId { get; set; }

        /// <summary>
        /// Every field is a string, a double, a bool or a nullable Instant struct, so the copy
        /// shares no mutable state with the original.
        /// </summary>
        public MileageRecordOfSessionCar Clone() {
            return new MileageRecordOfSessionCar(SessionId, CarId, CarNumber, EventId, EndDate, NumberOfLaps, MileageMeters, TimeUsedHours, IsPredictive);
        }

        /// <summary>
        /// Compares every field of all three levels. EndDate uses the default nullable comparer, so
        /// two null dates match but a null date never matches a value.
        /// </summary>
        public override bool Equals(object obj) {
            return obj is MileageRecordOfSessionCar car &&
                   NumberOfLaps == car.NumberOfLaps &&
                   MileageMeters == car.MileageMeters &&
                   TimeUsedHours == car.TimeUsedHours &&
                   IsPredictive == car.IsPredictive &&
                   EventId == car.EventId &&
                   EqualityComparer<Instant?>.Default.Equals(EndDate, car.EndDate) &&
                   CarId == car.CarId &&
                   CarNumber == car.CarNumber &&
                   SessionId == car.SessionId;
        }

        /// <summary>
        /// Adds the same nine fields that Equals uses, in the same way the base hashes its four.
        /// </summary>
        public override int GetHashCode() {
            HashCode hash = new HashCode();

            hash.Add(NumberOfLaps);
            hash.Add(MileageMeters);
            hash.Add(TimeUsedHours);
            hash.Add(IsPredictive);
            hash.Add(EventId);
            hash.Add(EndDate);
            hash.Add(CarId);
            hash.Add(CarNumber);
            hash.Add(SessionId);
            return hash.ToHashCode();
        }
    }
}
