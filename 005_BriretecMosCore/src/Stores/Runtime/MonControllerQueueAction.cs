namespace Briretec.Mos.Core.Stores.Runtime
{
    /// <summary>
    /// What a queued series change asks the store loop to do with the controller of a series.
    /// </summary>
    internal enum MonControllerQueueAction
    {
        Add,
        Remove,
        Replace
    }
}
