namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The prototype of a variable address of a InfluxDB 2.x connector.
    /// </summary>
    public interface IMonInflux2XVariablePrototype : IMonVariableAddressPrototype
    {
    }
}
