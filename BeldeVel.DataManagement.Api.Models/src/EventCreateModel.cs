/*
 * Event create request that adds a default session unless this is set to false.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class EventCreateModel : CreateModel
    {
        public bool AddDefaultSession { get; set; } = true;
    }
}
