/*
 * Request naming tyres by id; the list may be null.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models.Mileage
{
    public class MultipleTyreMileageRequest
    {
        public List<string>? TyreIds { get; set; }
    }
}
