namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// View custom column display name mode
    /// </summary>
    public enum eViewCustomColumnDisplayNameMode
    {
        /// <summary>
        /// Bound.
        /// </summary>
        Bound,
        
        /// <summary>
        /// Constant.
        /// </summary>
        Constant
    }
}
