using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Run Plan mode
    /// </summary>
    public enum eRunPlanMode
    {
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
