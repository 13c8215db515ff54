/*
 * Body of a sync message: custom property values, collection adds, updates, deletes and reorders
 * as untyped objects, and entity property changes. The lists aren't initialised, so each one
 * starts null.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.ApiClientWrapper.Models
{
    public  class Payload
    {
        public string CustomPropertyDefinitionId { get; set; }

        public List<CustomProperty> CustomProperties { get; set; }

        public List<object> CollectionItemsAdded { get; set; }

        public List<object> CollectionItemsUpdated { get; set; }

        public List<object> CollectionItemsDeleted { get; set; }

        public List<object> CollectionOrderUpdates { get; set; }

        public List<EntityProperty> EntityProperties { get; set; }
    }
}
