namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The prototype of a columnar address of a REST connector.
    /// </summary>
    public interface IMonRestColumnarAddressPrototype : IMonColumnarAddressPrototype
    {
    }
}
