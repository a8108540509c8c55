namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Defines when an operation is pushed
    /// </summary>
    public enum MonOperationPushMode
    {
        /// <summary>
        /// Push instantly
        /// </summary>
        Instantly,

        /// <summary>
        /// Push on dispose
        /// </summary>
        Dispose
    }
}
