/*
 * Delete request that names items by index and by id, with a last-modified limit carried as a
 * string.
 */
using System.Collections.Generic;
namespace BeldeVel.DataManagement.Api.Models
{
    public class DeleteCollectionItemsModel
    {
        public List<int> IndexesToRemove { get; set; }
        public List<string> ItemIdsToRemove { get; set; }

        public string LastModifiedTimeMaxAllowedValue { get; set; }
    }
}
