namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Content Alignment.
    /// </summary>
    public enum eVerticalContentAlignment
    {
        /// <summary>
        /// Center.
        /// </summary>
        Center,

        /// <summary>
        /// Top.
        /// </summary>
        Top,

        /// <summary>
        /// Bottom.
        /// </summary>
        Bottom
    }
}
