using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Scroll bar visibility.
    /// </summary>
    public enum eScrollBarVisibility
    {
        /// <summary>
        /// Auto.
        /// </summary>
        [Display(Name = "Auto")] Auto,

        /// <summary>
        /// Disabled.
        /// </summary>
        [Display(Name = "Disabled")] Disabled,

        /// <summary>
        /// Hidden.
        /// </summary>
        [Display(Name = "Hidden")] Hidden,

        /// <summary>
        /// Visible.
        /// </summary>
        [Display(Name = "Visible")] Visible
    }
}
