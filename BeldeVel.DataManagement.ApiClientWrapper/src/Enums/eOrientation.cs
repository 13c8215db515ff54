using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Orientation.
    /// </summary>
    public enum eOrientation
    {
        /// <summary>
        /// Vertical.
        /// </summary>
        [Display(Name = "Vertical")] Vertical,

        /// <summary>
        /// Horizontal.
        /// </summary>
        [Display(Name = "Horizontal")] Horizontal
    }
}
