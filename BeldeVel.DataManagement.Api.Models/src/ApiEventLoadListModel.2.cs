/*
 * Describes a named load list tied to one event, holding items that each point back through
 * EventLoadList; Name comes from Parameters with fixed fallback text.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Common.BusinessEntityManagement;
using BeldeVel.DataManagement.Api.ViewModels;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventLoadListModel : ApiEntityModel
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
        public ApiEventModel Event { get; set; }
        /// <summary>
        /// The list starts null, so assign one before adding items.
        /// </summary>
        public List<ApiEventLoadListItemModel> EventLoadListItems { get; set; }
    }
}
