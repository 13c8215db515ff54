/*
 * Holds one tyre's identity fields plus its lap count and mileage, both doubles, so fractional
 * values fit.
 */
namespace BeldeVel.DataManagement.Api.Models.Mileage
{
    public class TyreMileageRecord
    {
        /// <summary>
        /// Leaves the strings null and both numbers zero.
        /// </summary>
        public TyreMileageRecord()
        {
        }

        public TyreMileageRecord(string id, string name, string barcode, double numberOfLaps, double mileage)
        {
            Id = id;
            Name = name;
            Barcode = barcode;
            NumberOfLaps = numberOfLaps;
            Mileage = mileage;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Barcode { get; set; }
        public double NumberOfLaps { get; set; }
        public double Mileage { get; set; }
    }
}
