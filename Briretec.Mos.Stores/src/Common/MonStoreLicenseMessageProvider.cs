namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// The provider of the licence messages of store types, named by the licence aspect of a store
    /// class.
    /// </summary>
    public sealed class MonStoreLicenseMessageProvider
    {
    }
}
