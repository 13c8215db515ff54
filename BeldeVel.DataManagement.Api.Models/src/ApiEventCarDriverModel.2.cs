/*
 * Adds one reference to the event car this driver entry belongs to.
 */
using NodaTime;
using BeldeVel.Common.BusinessEntityManagement;
using BeldeVel.DataManagement.Api.ViewModels;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventCarDriverModel : ApiEntityModel
    {
        public ApiEventCarModel EventCar { get; set; }
    }
}
