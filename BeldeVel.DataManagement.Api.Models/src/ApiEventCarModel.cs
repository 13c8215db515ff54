/*
 * Event car entity with its driver list and a reference to its event.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventCarModel : ApiEntityModel
    {
        public List<ApiEventCarDriverModel>? Drivers { get; set; }
        public ApiEventModel? Event { get; set; }
    }
}
