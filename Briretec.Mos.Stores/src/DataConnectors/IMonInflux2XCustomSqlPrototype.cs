namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a InfluxDB 2.x custom query.
    /// </summary>
    public interface IMonInflux2XCustomSqlPrototype : IMonCustomSqlRequesterPrototype
    {
    }
}
