namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Provides meta information of an object
    /// </summary>
    public interface IMonProvideObjectMetaInfo
    {
        /// <summary>
        /// The meta information
        /// </summary>
        MonObjectMetaInfo MetaInfo { get; }
    }
}
