/*
 * Links the record to both an event and a car; each reference stays null until set separately.
 */
using NodaTime;
using BeldeVel.Common.BusinessEntityManagement;
using BeldeVel.DataManagement.Api.ViewModels;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventCarDataModel : ApiEntityModel
    {
        public ApiEventModel Event { get; set; }
        public ApiCarModel Car { get; set; }
    }
}
