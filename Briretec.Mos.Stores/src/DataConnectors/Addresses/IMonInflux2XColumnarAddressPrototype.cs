namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The prototype of a columnar address of a InfluxDB 2.x connector.
    /// </summary>
    public interface IMonInflux2XColumnarAddressPrototype : IMonColumnarAddressPrototype
    {
    }
}
