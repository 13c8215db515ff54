using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Repeat quantity mode.
    /// </summary>
    public enum eRepeatQuantityMode
    {
        /// <summary>
        /// Databound.
        /// </summary>
        [Display(Name = "Databound")] Databound,

        /// <summary>
        /// Fixed.
        /// </summary>
        [Display(Name = "Fixed")] Fixed
    }
}
