/*
 * Main graph profile models: a profile owns lists of panel templates, series appearance profiles
 * and panel scope profiles, and each of those points back to the profile. Every class with a Name
 * reads it from the inherited Parameters, with fixed fallback text when the key is missing. The
 * collection item classes declare no members.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiMainGraphPanelScopeProfileModel : ApiEntityModel
    {
        #region Additional Properties

        public string Name
        {
            get
            {
                // Returns Parameters["Name"] as text, or "Name value not available" when no such
                // key exists; there is no setter, so the name is changed only through Parameters.
                var name = Parameters.ContainsKey("Name")
                              ? Parameters["Name"].ToString()
                              : "Name value not available";

                return name;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Back reference to the owning profile. If this and the profile's list are both filled,
        /// the objects refer to each other, so code that walks the graph recursively must stop at
        /// this link.
        /// </summary>
        public ApiMainGraphProfileModel MainGraphProfile { get; set; }

        #endregion
    }

    /// <summary>
    /// Declares nothing beyond ApiEntityModel.
    /// </summary>
    public class ApiMainGraphPanelScopeProfileCollectionItemModel : ApiEntityModel
    {
    }

    public class ApiMainGraphPanelTemplateModel : ApiEntityModel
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

        public ApiMainGraphProfileModel MainGraphProfile { get; set; }

        #endregion
    }

    public class ApiMainGraphPanelTemplateCollectionItemModel : ApiEntityModel
    {
    }

    public class ApiMainGraphProfileModel : ApiEntityModel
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
        /// The three child lists are independent and start null when not assigned; callers must
        /// check for null before iterating.
        /// </summary>
        public List<ApiMainGraphPanelTemplateModel> MainGraphPanelTemplates { get; set; }
        public List<ApiMainGraphSeriesAppearanceProfileModel> MainGraphSeriesAppearanceProfiles { get; set; }
        public List<ApiMainGraphPanelScopeProfileModel> MainGraphPanelScopeProfiles { get; set; }

        #endregion
    }

    public class ApiMainGraphSeriesAppearanceProfileModel : ApiEntityModel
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

        public ApiMainGraphProfileModel MainGraphProfile { get; set; }

        #endregion
    }

    public class ApiMainGraphSeriesAppearanceProfileCollectionItemModel : ApiEntityModel
    {
    }
}
