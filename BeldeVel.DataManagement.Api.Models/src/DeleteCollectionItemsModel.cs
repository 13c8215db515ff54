/*
 * Names collection items to remove, by index or by id, plus a last-modified limit.
 */
namespace BeldeVel.DataManagement.Api.Models
{

    public class DeleteCollectionItemsModel
    {
        public List<int> IndexesToRemove { get; set; }
        public List<string> ItemIdsToRemove { get; set; }
        public string LastModifiedTimeMaxAllowedValue { get; set; }
    }
}
