namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// An object with a unique identifier
    /// </summary>
    /// <typeparam name="TID">Type of object identifier</typeparam>
    public interface IMonUniqueObject<TID> : IMonNotifyPropertyChanging
    {
        /// <summary>
        /// The object identifier
        /// </summary>
        TID ID { get; set; }
    }
}
