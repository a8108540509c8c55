using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.Influx
{
    /// <summary>
    /// A store provider that writes into an InfluxDB 1.x database.
    /// </summary>
    public interface IMonInfluxStoreProvider : IMonTagsetStoreProvider, IMonCommonInfluxStoreProvider
    {
    }
}
