namespace Briretec.Mos.Core.Runtime.History
{
    /// <summary>
    /// Kind of a history point
    /// </summary>
    public enum MonHistoryPointType
    {
        /// <summary>
        /// Left bound of the requested range
        /// </summary>
        LeftBound,

        /// <summary>
        /// Right bound of the requested range
        /// </summary>
        RightBound,

        /// <summary>
        /// Data point
        /// </summary>
        Data
    }
}
