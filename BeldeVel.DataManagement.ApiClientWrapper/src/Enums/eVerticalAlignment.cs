using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Alignment.
    /// </summary>
    public enum eVerticalAlignment
    {
        /// <summary>
        /// Bottom.
        /// </summary>
        [Display(Name = "Bottom")] Bottom,

        /// <summary>
        /// Center.
        /// </summary>
        [Display(Name = "Center")] Center,

        /// <summary>
        /// Stretch.
        /// </summary>
        [Display(Name = "Stretch")] Stretch,

        /// <summary>
        /// Top.
        /// </summary>
        [Display(Name = "Top")] Top
    }
}
