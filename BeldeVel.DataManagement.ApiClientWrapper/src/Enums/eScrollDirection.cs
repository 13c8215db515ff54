namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Scroll Direction.
    /// </summary>
    public enum eScrollDirection
    {
        /// <summary>
        /// Right.
        /// </summary>
        Right,

        /// <summary>
        /// Left.
        /// </summary>
        Left
    }
}
