/*
 * Mongo connection settings over the database store provider: connection, server-selection and
 * idle-time limits, plus replica set and authentication database names.
 */
using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.Mongo
{
    public interface IMonCommonMongoPlugin : IMonCommonDatabaseStoreProvider
    {
        int ConnectionTimeout { get; set; }

        int ServerSelectionTimeout { get; set; }

        int MaxConnectionIdleTime { get; set; }

        string ReplicaSet { get; set; }
        
        string AuthDatabase { get; set; }
    }
}
