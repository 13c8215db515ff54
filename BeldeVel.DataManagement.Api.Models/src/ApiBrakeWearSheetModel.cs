/*
 * Brake wear sheet entity with a Parameters-backed Name and optional references to an event, a car
 * and an event-car data model.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiBrakeWearSheetModel : ApiEntityModel
    {
        public string? Name
        {
            get
            {
                // Needs a non-null Parameters; an absent key gives the placeholder text.
                if (Parameters.ContainsKey("Name"))
                {
                    return Parameters["Name"].ToString();
                }
                return "Name value not available";
            }
        }
        public ApiEventModel? Event { get; set; }
        public ApiCarModel? Car { get; set; }
        public ApiEventCarDataModel? EventCarData { get; set; }
    }
}
