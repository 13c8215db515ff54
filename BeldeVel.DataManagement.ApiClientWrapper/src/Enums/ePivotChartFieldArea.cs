namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Pivot chart field area.
    /// </summary>
    public enum ePivotChartFieldArea
    {
        /// <summary>
        /// Row area.
        /// </summary>
        RowArea,

        /// <summary>
        /// Column area.
        /// </summary>
        ColumnArea,

        /// <summary>
        /// Filter area.
        /// </summary>
        FilterArea,

        /// <summary>
        /// Data area.
        /// </summary>
        DataArea
    }
}
