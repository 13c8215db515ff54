/*
 * Event link entity that holds the referenced brake pad.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventBrakePadModel : ApiEntityModel
    {
        public ApiBrakePadModel? BrakePad { get; set; }
    }
}
