/*
 * Influx store settings: whether to create a retention policy, its duration and shard duration
 * (each an integer with its own unit), a replication factor, and whether to add a data source
 * status tag.
 */
using Briretec.Common.Infrastructure;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Metadata;

namespace Briretec.Mos.Stores.Influx
{
    public interface IMonCommonInfluxStoreProvider : Common.IMonCommonTagsetStoreProvider, IMonCommonInfluxPlugin
    {
        bool CreateRetentionPolicy { get; set; }

        int Duration { get; set; }

        MonInfluxRPDurationUnit DurationUnit { get; set; }

        int ShardDuration { get; set; }

        MonInfluxRPDurationUnit ShardDurationUnit { get; set; }

        int ReplicationFactor { get; set; }
        
        bool AddDataSourceStatusTag { get; set; }
    }
}
