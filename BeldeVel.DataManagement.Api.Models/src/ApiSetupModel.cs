/*
 * Setup entity with a Parameters-derived Name and three separately settable references: event, car
 * and event car data.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiSetupModel : ApiEntityModel
    {
        public string Name
        {
            get
            {
                // A setup whose Parameters lacks "Name" still reports the fixed message instead of
                // failing.
                if (Parameters.ContainsKey("Name"))
                {
                    return Parameters["Name"].ToString();
                }
                else return "Name value not available";
            }
        }
        public ApiEventModel Event { get; set; }
        public ApiCarModel Car { get; set; }
        public ApiEventCarDataModel EventCarData { get; set; }
    }
}
