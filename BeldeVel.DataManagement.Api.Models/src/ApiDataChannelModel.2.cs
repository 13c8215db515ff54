/*
 * Places a data channel in one analysis folder and gives it a list of aliases that point back to
 * it, with a Name drawn from Parameters.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Common.BusinessEntityManagement;
using BeldeVel.DataManagement.Api.ViewModels;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiDataChannelModel : ApiEntityModel
    {
        public string Name
        {
            get
            {
                if (this.Parameters.ContainsKey("Name"))
                {
                    return this.Parameters["Name"].ToString();
                }

                return "Name value not available";
            }
        }
        public ApiDataAnalysisFolderModel DataAnalysisFolder { get; set; }
        /// <summary>
        /// DataChannelAliases starts null, not empty, until a caller assigns a list.
        /// </summary>
        public List<ApiDataChannelAliasModel> DataChannelAliases { get; set; }
    }
}
