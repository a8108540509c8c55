namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// A variable address of a InfluxDB 2.x connector.
    /// </summary>
    public interface IMonInflux2XVariable : IMonVariableAddress
    {
    }
}
