/*
 * Brake set entity with a Parameters-backed Name and a grouping of its links to events, event
 * cars, championships and cars, but no measurement list.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiBrakeSetModel : ApiEntityModel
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
        public BrakeSetAssociations? Associations { get; set; }
    }

    /// <summary>
    /// Four nullable link lists, one per owner kind; each link entity holds a BrakeSet reference.
    /// </summary>
    public class BrakeSetAssociations
    {
        public List<ApiEventBrakeSetModel>? AssociatedEvents { get; set; }
        public List<ApiEventCarBrakeSetModel>? AssociatedEventCars { get; set; }
        public List<ApiChampionshipBrakeSetModel>? AssociatedChampionships { get; set; }
        public List<ApiCarBrakeSetModel>? AssociatedCars { get; set; }
    }
}
