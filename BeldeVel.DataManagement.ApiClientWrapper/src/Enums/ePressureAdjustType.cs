using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Pressure Adjust Type.
    /// </summary>
    public enum ePressureAdjustType
    {
        /// <summary>
        /// Cold.
        /// </summary>
        [Display(Name = "Cold")] Cold,

        /// <summary>
        /// Adjustment.
        /// </summary>
        [Display(Name = "Adjustment")] Adjustment,

        /// <summary>
        /// Measurement.
        /// </summary>
        [Display(Name = "Measurement")] Measurement
    }
}
