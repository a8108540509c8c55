namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// A kind of internal collection storage
    /// </summary>
    public enum MonInternalCollectionKind
    {
        /// <summary>
        /// Members are positional; append new kinds rather than inserting them.
        /// </summary>
        SingleItemCollection,
        HashedCollection,
        SimpleCollection,
        UnorderedDictionary
    }
}
