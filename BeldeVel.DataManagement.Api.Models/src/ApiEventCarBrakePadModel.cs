/*
 * Event-car link entity that holds the referenced brake pad.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventCarBrakePadModel : ApiEntityModel
    {
        public ApiBrakePadModel? BrakePad { get; set; }
    }
}
