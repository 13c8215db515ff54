/*
 * Custom column profile entity: Name is read from Parameters on each access, and it owns two child
 * lists, order items and column definitions, both of whose types reference the profile through
 * ViewCustomColumnProfile.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiViewCustomColumnProfileModel : ApiEntityModel
    {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                {
                    return Parameters["Name"].ToString();
                }
                else return "Name value not available";
            }
        }
        public List<ApiViewCustomColumnOrderItemModel> ViewCustomColumnOrderItems { get; set; }
        public List<ApiViewCustomColumnColumnDefinitionModel> ViewCustomColumnColumnDefinitions { get; set; }
    }
}
