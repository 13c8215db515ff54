/*
 * Choices for how an axis formats values, each carrying a Display name for user-facing lists.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace BeldeVel.Core.NETStandard.Graphing {
    public enum eAxisFormat
    {
        [Display(Name = "Normal")]
        Normal,
        [Display(Name = "Time")]
        Time,
        [Display(Name = "Time Of Day")]
        TimeOfDay
    }
}
