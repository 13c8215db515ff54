using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Tyre Position.
    /// </summary>
    public enum eTyreSpecPosition
    {
        /// <summary>
        /// All.
        /// </summary>
        [Display(Name = "Front/Rear")] All,

        /// <summary>
        /// Front.
        /// </summary>
        [Display(Name = "Front")] Front,

        /// <summary>
        /// Rear.
        /// </summary>
        [Display(Name = "Rear")] Rear
    }
}
