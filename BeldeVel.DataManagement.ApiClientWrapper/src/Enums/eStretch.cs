using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Stretch.
    /// </summary>
    public enum eStretch
    {
        /// <summary>
        /// None.
        /// </summary>
        [Display(Name = "None")] None,

        /// <summary>
        /// Fill.
        /// </summary>
        [Display(Name = "Fill")] Fill,

        /// <summary>
        /// Uniform.
        /// </summary>
        [Display(Name = "Uniform")] Uniform,

        /// <summary>
        /// Uniform to fill.
        /// </summary>
        [Display(Name = "Uniform To Fill")] UniformToFill
    }
}
