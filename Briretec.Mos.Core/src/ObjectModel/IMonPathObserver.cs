namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Observes changes of an object path
    /// </summary>
    public interface IMonPathObserver
    {
        /// <summary>
        /// Called when the path has been changed
        /// </summary>
        void PathChanged(bool updateSignal = true);
    }
}
