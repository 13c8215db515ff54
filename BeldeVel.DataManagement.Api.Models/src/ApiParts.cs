/*
 * Parts models in a chain: a category lists parts, a part lists its items and points to its
 * category, and an item lists its measurements and history entries, each of which points back to
 * the item. Named classes read Name from the inherited Parameters. The collection item classes add
 * no members.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    /// <summary>
    /// Top of the chain; Parts starts null when not assigned.
    /// </summary>
    public class ApiPartCategoryModel : ApiEntityModel
    {
        #region Additional Properties

        public string Name
        {
            get
            {
                // Returns Parameters["Name"] as text, or "Name value not available" when the key
                // is missing.
                var name = Parameters.ContainsKey("Name")
                              ? Parameters["Name"].ToString()
                              : "Name value not available";

                return name;
            }
        }

        #endregion

        #region Properties

        public List<ApiPartModel> Parts { get; set; }

        #endregion
    }

    public class ApiPartCategoryCollectionItemModel : ApiEntityModel
    {
    }

    /// <summary>
    /// History and measurement entries carry only the back reference to their item; their data
    /// lives in the inherited entity members.
    /// </summary>
    public class ApiPartItemHistoryModel : ApiEntityModel
    {
        #region Properties

        public ApiPartItemModel PartItem { get; set; }

        #endregion
    }

    public class ApiPartItemHistoryCollectionItemModel : ApiEntityModel
    {
    }

    public class ApiPartItemMeasurementModel : ApiEntityModel
    {
        #region Properties

        public ApiPartItemModel PartItem { get; set; }

        #endregion
    }

    public class ApiPartItemMeasurementCollectionItemModel : ApiEntityModel
    {
    }

    public class ApiPartItemModel : ApiEntityModel
    {
        #region Additional Properties

        public string Name
        {
            get
            {
                var name = Parameters.ContainsKey("Name")
                              ? Parameters["Name"].ToString()
                              : "Name value not available";

                return name;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Part is the upward link and the two lists the downward ones; filling both directions
        /// makes the objects refer to each other.
        /// </summary>
        public ApiPartModel Part { get; set; }
        public List<ApiPartItemMeasurementModel> PartItemMeasurements { get; set; }
        public List<ApiPartItemHistoryModel> PartItemHistories { get; set; }

        #endregion
    }

    public class ApiPartItemCollectionItemModel : ApiEntityModel
    {
    }

    public class ApiPartModel : ApiEntityModel
    {
        #region Additional Properties

        public string Name
        {
            get
            {
                var name = Parameters.ContainsKey("Name")
                              ? Parameters["Name"].ToString()
                              : "Name value not available";

                return name;
            }
        }

        #endregion

        #region Properties

        public ApiPartCategoryModel PartCategory { get; set; }
        public List<ApiPartItemModel> PartItems { get; set; }

        #endregion
    }

    public class ApiPartCollectionItemModel : ApiEntityModel
    {
    }
}
