/*
 * Middle link of a category, part and part item chain: PartCategory points up, PartItems points
 * down, and Name is read from Parameters on each access.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiPartModel : ApiEntityModel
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
        public ApiPartCategoryModel PartCategory { get; set; }
        public List<ApiPartItemModel> PartItems { get; set; }
    }
}
