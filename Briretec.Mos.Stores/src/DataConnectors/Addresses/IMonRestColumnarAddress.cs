namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// A columnar address of a REST connector.
    /// </summary>
    public interface IMonRestColumnarAddress : IMonColumnarAddress
    {
    }
}
