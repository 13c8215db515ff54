using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Tyre Position.
    /// </summary>
    public enum eTyrePositionWithNone
    {
        /// <summary>
        /// None.
        /// </summary>
        [Display(Name = "None")] None,

        /// <summary>
        /// Front Left.
        /// </summary>
        [Display(Name = "Front Left")] FrontLeft,

        /// <summary>
        /// Front Right.
        /// </summary>
        [Display(Name = "Front Right")] FrontRight,

        /// <summary>
        /// Rear Left.
        /// </summary>
        [Display(Name = "Rear Left")] RearLeft,

        /// <summary>
        /// Rear Right.
        /// </summary>
        [Display(Name = "Rear Right")] RearRight
    }
}
