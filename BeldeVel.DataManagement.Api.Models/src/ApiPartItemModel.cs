/*
 * Part item entity with a Parameters-derived Name, a reference up to its part, and lists of
 * measurement and history models that each reference a single part item.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiPartItemModel : ApiEntityModel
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
        public ApiPartModel Part { get; set; }
        public List<ApiPartItemMeasurementModel> PartItemMeasurements { get; set; }
        /// <summary>
        /// Like the other lists here, this has no initializer and stays null until it is set.
        /// </summary>
        public List<ApiPartItemHistoryModel> PartItemHistories { get; set; }
    }
}
