using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Predictive Mileage Computation Mode.
    /// </summary>
    public enum ePredictiveMileageComputationMode
    {
        /// <summary>
        /// Off.
        /// </summary>
        [Display(Name = "Off")] Off,

        /// <summary>
        /// Manual.
        /// </summary>
        [Display(Name = "Manual (event)")] ManualEventEntry,

        /// <summary>
        /// Manual Session.
        /// </summary>
        [Display(Name = "Manual (session)")] ManualSessionEntry,

        /// <summary>
        /// Run Plan.
        /// </summary>
        [Display(Name = "Run plan")] RunPlan
    }
}
