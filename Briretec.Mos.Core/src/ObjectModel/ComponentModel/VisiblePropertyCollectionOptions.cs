namespace Briretec.Mos.Core.ObjectModel.ComponentModel
{
    /// <summary>
    /// Where the collection properties named by a VisiblePropertyCollections attribute are shown.
    /// </summary>
    public enum VisiblePropertyCollectionOptions
    {
        None = 0,
        InDevice = 1,
        InModule = 2
    }
}
