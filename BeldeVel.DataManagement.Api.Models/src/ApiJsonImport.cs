/*
 * Models for JSON import configuration: a profile holds its import files, a node points to its
 * file and holds parameter templates plus child nodes, and each template points back to its node.
 * Every class here reads its display name from the inherited Parameters store rather than from a
 * field of its own.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    /// <summary>
    /// Nodes nest: JsonImportNodes holds children of this same type, so a tree of any depth can be
    /// built. The lists have no initializer and stay null until a caller assigns them.
    /// </summary>
    public class ApiJsonImportNodeModel : ApiEntityModel
    {
        #region Additional Properties

        public string Name
        {
            get
            {
                // Read-only and looked up again on every read. When Parameters has no "Name" key
                // it returns the fixed text "Name value not available", so callers never get null
                // from a missing key.
                var name = Parameters.ContainsKey("Name")
                              ? Parameters["Name"].ToString()
                              : "Name value not available";

                return name;
            }
        }

        #endregion

        #region Properties

        public ApiJsonImportFileModel JsonImportFile { get; set; }
        public List<ApiJsonImportNodeParameterTemplateModel> JsonImportNodeParameterTemplates { get; set; }
        public List<ApiJsonImportNodeModel> JsonImportNodes { get; set; }

        #endregion
    }

    public class ApiJsonImportNodeParameterTemplateModel : ApiEntityModel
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

        public ApiJsonImportNodeModel JsonImportNode { get; set; }

        #endregion
    }

    public class ApiJsonImportProfileModel : ApiEntityModel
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

        public List<ApiJsonImportFileModel> JsonImportFiles { get; set; }

        #endregion
    }


}
