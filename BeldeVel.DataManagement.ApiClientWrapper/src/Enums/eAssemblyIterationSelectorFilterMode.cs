/*
 * Filter modes for an assembly iteration selector, from All at 0 through Championship at 4.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eAssemblyIterationSelectorFilterMode
    {
        [Display(Name = "All")] 
        All,
        [Display(Name = "Event")] 
        Event,
        /// <summary>
        /// EventCar is labelled "Event/Car"; these scope names match the Event, EventCar, Car and
        /// Championship prefixes used in eAttachedFileTarget.
        /// </summary>
        [Display(Name = "Event/Car")] 
        EventCar,
        [Display(Name = "Car")] 
        Car,
        [Display(Name = "Championship")] 
        Championship
    }
}
