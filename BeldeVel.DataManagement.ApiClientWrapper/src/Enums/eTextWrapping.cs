using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Text wrapping.
    /// </summary>
    public enum eTextWrapping
    {
        /// <summary>
        /// No wrap.
        /// </summary>
        [Display(Name = "No Wrap")] NoWrap,

        /// <summary>
        /// Wrap.
        /// </summary>
        [Display(Name = "Wrap")] Wrap,

        /// <summary>
        /// Wrap with overflow.
        /// </summary>
        [Display(Name = "Wrap With Overflow")] WrapWithOverflow
    }
}
