/*
 * Search filter for associated models: a mode, an account id, and optional championship, event,
 * car and session ids.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class AssociatedModelSeachObject
    {
        public eAssociatedModelSearchMode AssociatedModelSearchMode { get; set; }
        public string AccountId { get; set; }
        public string? ChampionshipId { get; set; }
        public string? EventId { get; set; }
        public string? CarId { get; set; }
        public string? SessionId { get; set; }
    }
}
