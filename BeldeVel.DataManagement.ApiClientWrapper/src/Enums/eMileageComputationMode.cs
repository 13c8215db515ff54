/*
 * Mileage computation modes numbered 0 to 4, with Auto as the zero value.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eMileageComputationMode
    {
        [Display(Name = "Auto")] 
        Auto,
        [Display(Name = "Manual")] 
        Manual,
        [Display(Name = "Off")] 
        Off,
        /// <summary>
        /// ManualEventEntry and ManualSessionEntry show as "Manual (event)" and "Manual (session)",
        /// kept apart from Manual at 1.
        /// </summary>
        [Display(Name = "Manual (event)")] 
        ManualEventEntry,
        [Display(Name = "Manual (session)")] 
        ManualSessionEntry
    }
}
