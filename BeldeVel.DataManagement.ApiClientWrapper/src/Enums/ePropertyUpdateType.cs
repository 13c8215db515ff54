namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Property update type.
    /// </summary>
    public enum ePropertyUpdateType
    {
        /// <summary>
        /// By message.
        /// </summary>
        ByMessage,

        /// <summary>
        /// Locally.
        /// </summary>
        Locally
    }
}
