/*
 * Request naming part items and assembly iterations by id; either list may be null.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models.Mileage
{
    public class MultipleItemMileageRequest
    {
        public List<string>? PartItemIds { get; set; }
        public List<string>? AssemblyIterationIds { get; set; }
    }
}
