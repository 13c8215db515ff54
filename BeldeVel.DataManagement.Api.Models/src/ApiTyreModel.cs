/*
 * Tyre entity: Name is read from Parameters, TyreWearMeasurements lists wear records that point
 * back through Tyre, and Associations groups link models by event, event car, championship and
 * car.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiTyreModel : ApiEntityModel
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
        public List<ApiTyreWearMeasurementModel> TyreWearMeasurements { get; set; }
        public TyreAssociations Associations { get; set; }
    }
    /// <summary>
    /// Plain container of four link lists, each without an initializer, so each is null until
    /// assigned.
    /// </summary>
    public class TyreAssociations
    {
        public List<ApiEventTyreModel> AssociatedEvents { get; set; }
        public List<ApiEventCarTyreModel> AssociatedEventCars { get; set; }
        public List<ApiChampionshipTyreModel> AssociatedChampionships { get; set; }
        public List<ApiCarTyreModel> AssociatedCars { get; set; }
    }
}
