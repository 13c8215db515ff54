using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Pivot Chart Summary Type.
    /// </summary>
    public enum ePivotChartSummaryType
    {
        /// <summary>
        /// Count.
        /// </summary>
        [Display(Name = "Count")] Count,

        /// <summary>
        /// Sum.
        /// </summary>
        [Display(Name = "Sum")] Sum,

        /// <summary>
        /// Min.
        /// </summary>
        [Display(Name = "Min")] Min,

        /// <summary>
        /// Max.
        /// </summary>
        [Display(Name = "Max")] Max,

        /// <summary>
        /// Average.
        /// </summary>
        [Display(Name = "Average")] Average,

        /// <summary>
        /// The sample standard deviation.
        /// </summary>
        [Display(Name = "Std Dev")] StdDev,

        /// <summary>
        /// StdDevp.
        /// </summary>
        [Display(Name = "Std Dev p")] StdDevp,

        /// <summary>
        /// Var.
        /// </summary>
        [Display(Name = "Var")] Var,

        /// <summary>
        /// Varp.
        /// </summary>
        [Display(Name = "Var p")] Varp,

        /// <summary>
        /// Best X.
        /// </summary>
        [Display(Name = "Best X")] BestX,

        /// <summary>
        /// Best X percent.
        /// </summary>
        [Display(Name = "Best X Percent")] BestXPercent
    }
}
