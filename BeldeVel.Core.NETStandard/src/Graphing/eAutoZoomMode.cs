using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using OxyPlot;

namespace BeldeVel.Core.NETStandard.Graphing {
    /// <summary>
    ///     Represents the auto zoom mode of an axis.
    /// </summary>
    public enum eAutoZoomMode
    {
        /// <summary>
        /// The default zoom mode.
        /// </summary>
        [Display(Name = "Default")]
        Default = 0,

        /// <summary>
        ///     The axis zooms to the min/max values of the data.
        /// </summary>
        [Display(Name = "Absolute Min/Max")]
        AbsoluteMinMax = 1,
    }
}
