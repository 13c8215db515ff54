namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// UI Element Permission Level.
    /// </summary>
    public enum eUiElementPermissionLevel
    {
        /// <summary>
        /// None.
        /// </summary>
        None,

        /// <summary>
        /// Read.
        /// </summary>
        Read,

        /// <summary>
        /// Read / Write.
        /// </summary>
        ReadWrite
    }
}
