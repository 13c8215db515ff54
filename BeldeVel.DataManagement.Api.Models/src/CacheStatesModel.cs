/*
 * Describes one cache entry: its type, its id and its last access.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class CacheStatesModel
    {
        public DateTime LastAccess { get; set; }
        public string CacheType { get; set; }
        public string CacheId { get; set; }
    }
}
