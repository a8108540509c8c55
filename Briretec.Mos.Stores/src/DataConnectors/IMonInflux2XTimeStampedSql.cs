namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A InfluxDB 2.x requester over a table of timestamped samples.
    /// </summary>
    public interface IMonInflux2XTimeStampedSql : IMonTimeStampedSql, IMonInflux2XRequester
    {
    }
}
