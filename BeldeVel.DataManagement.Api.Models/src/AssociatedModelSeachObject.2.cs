/*
 * Search criteria: an eAssociatedModelSearchMode plus optional account, championship, event and
 * car ids.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class AssociatedModelSeachObject
    {
        public eAssociatedModelSearchMode AssociatedModelSearchMode { get; set; }
        public string? AccountId { get; set; }
        public string? ChampionshipId { get; set; }
        public string? EventId { get; set; }
        public string? CarId { get; set; }
    }
}
