namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a InfluxDB 2.x timestamped query.
    /// </summary>
    public interface IMonInflux2XTimeStampedSqlPrototype : IMonTimeStampedSqlPrototype
    {
    }
}
