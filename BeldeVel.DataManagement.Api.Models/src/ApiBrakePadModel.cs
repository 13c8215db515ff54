/*
 * Brake pad entity with a Parameters-backed Name, its wear measurements, and a grouping of its
 * links to events, event cars, championships and cars.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiBrakePadModel : ApiEntityModel
    {
        public string? Name
        {
            get
            {
                // Reading Name needs a non-null Parameters; a missing "Name" key gives the
                // placeholder text.
                if (Parameters.ContainsKey("Name"))
                {
                    return Parameters["Name"].ToString();
                }
                return "Name value not available";
            }
        }
        public List<ApiBrakePadWearMeasurementModel>? BrakePadWearMeasurements { get; set; }
        public BrakePadAssociations? Associations { get; set; }
    }

    /// <summary>
    /// Four nullable link lists, one per owner kind; each link entity holds a BrakePad reference.
    /// </summary>
    public class BrakePadAssociations
    {
        public List<ApiEventBrakePadModel>? AssociatedEvents { get; set; }
        public List<ApiEventCarBrakePadModel>? AssociatedEventCars { get; set; }
        public List<ApiChampionshipBrakePadModel>? AssociatedChampionships { get; set; }
        public List<ApiCarBrakePadModel>? AssociatedCars { get; set; }
    }
}
