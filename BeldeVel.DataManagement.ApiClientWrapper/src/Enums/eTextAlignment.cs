using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Text Alignment.
    /// </summary>
    public enum eTextAlignment
    {
        /// <summary>
        /// Center.
        /// </summary>
        [Display(Name = "Center")] Center,

        /// <summary>
        /// Justify.
        /// </summary>
        [Display(Name = "Justify")] Justify,

        /// <summary>
        /// Left.
        /// </summary>
        [Display(Name = "Left")] Left,

        /// <summary>
        /// Right.
        /// </summary>
        [Display(Name = "Right")] Right
    }
}
