using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Optional run plan mode enum.
    /// </summary>
    public enum eOptionalRunPlanMode
    {
        /// <summary>
        /// Inherit.
        /// </summary>
        [Display(Name = "Inherit")] Inherit,

        /// <summary>
        /// Run.
        /// </summary>
        [Display(Name = "Run")] Run,

        /// <summary>
        /// Lap.
        /// </summary>
        [Display(Name = "Lap")] Lap
    }
}
