using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// XML Value Type.
    /// </summary>
    public enum eXmlValueTypes
    {
        /// <summary>
        /// Constant.
        /// </summary>
        [Display(Name = "Constant")] Constant,

        /// <summary>
        /// Variable.
        /// </summary>
        [Display(Name = "Variable")] Variable
    }
}
