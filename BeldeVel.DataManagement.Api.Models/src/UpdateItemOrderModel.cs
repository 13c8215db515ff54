/*
 * Carries item ids in the desired order, starting as an empty list.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models {

    public class UpdateItemOrderModel {
        public List<string> Ids { get; set; } = new List<string>();
    }
}
