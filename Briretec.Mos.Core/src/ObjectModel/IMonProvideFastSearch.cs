namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Provides a fast search of child objects
    /// </summary>
    public interface IMonProvideFastSearch
    {
        /// <summary>
        /// Searches an object by the specified path point
        /// </summary>
        IMonTrackingObject FastSearch(MonWeakPathPoint point);
    }
}
