/*
 * A custom column view profile owns two lists, the order items and the column definitions. Each
 * entry in those lists refers back to this profile. The profile's name is read from Parameters,
 * with a placeholder when the key is missing.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models {
    public class ApiViewCustomColumnProfileModel : ApiEntityModel {
        public string Name {
            get {
                if (Parameters.ContainsKey("Name") ) { 
                    return Parameters["Name"].ToString();
                } else return "Name value not available" ;
            }
        }
        public List<ApiViewCustomColumnOrderItemModel>
          ViewCustomColumnOrderItems { get; set; }
        public List<ApiViewCustomColumnColumnDefinitionModel>
          ViewCustomColumnColumnDefinitions { get; set; }
    }
}
