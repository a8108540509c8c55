namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// A columnar address of a InfluxDB 2.x connector.
    /// </summary>
    public interface IMonInflux2XColumnarAddress : IMonColumnarAddress
    {
    }
}
