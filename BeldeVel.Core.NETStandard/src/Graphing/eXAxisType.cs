using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.NETStandard.Graphing {
    /// <summary>
    ///     Represents the XAxis type.
    /// </summary>
    public enum eXAxisType
    {
        /// <summary>
        ///     The default XAxis type.
        /// </summary>
        [Display(Name = "Default")]
        Default = 0,

        /// <summary>
        ///     The category XAxis type.
        /// </summary>
        [Display(Name = "Category")]
        Category = 1,
    }
}
