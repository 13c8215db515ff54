/*
 * Brake disc entity with a Parameters-backed Name, its wear measurements, and a grouping of its
 * links to events, event cars, championships and cars.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiBrakeDiscModel : ApiEntityModel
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
        public List<ApiBrakeDiscWearMeasurementModel>? BrakeDiscWearMeasurements { get; set; }
        public BrakeDiscAssociations? Associations { get; set; }
    }

    /// <summary>
    /// Four nullable link lists, one per owner kind; each link entity holds a BrakeDisc reference.
    /// </summary>
    public class BrakeDiscAssociations
    {
        public List<ApiEventBrakeDiscModel>? AssociatedEvents { get; set; }
        public List<ApiEventCarBrakeDiscModel>? AssociatedEventCars { get; set; }
        public List<ApiChampionshipBrakeDiscModel>? AssociatedChampionships { get; set; }
        public List<ApiCarBrakeDiscModel>? AssociatedCars { get; set; }
    }
}
