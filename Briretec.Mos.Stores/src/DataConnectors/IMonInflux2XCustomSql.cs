namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A InfluxDB 2.x requester whose query comes from a template.
    /// </summary>
    public interface IMonInflux2XCustomSql : IMonCustomSqlRequester, IMonInflux2XRequester
    {
    }
}
