using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Stores.Influx;
using Briretec.Mos.Stores.Influx.DataAddresses;
using Briretec.Mos.Stores.Runtime.Common;
using Briretec.Mos.Stores.Runtime.Influx.Obtainers;

namespace Briretec.Mos.Stores.Runtime.Influx.Services
{
    /// <summary>
    /// Polls the tags of an InfluxDB connector: one obtainer per set of tag keys, so each read
    /// groups the series by the same tags.
    /// </summary>
    public class MonInfluxObtainService :
        MonObtainService<MonInfluxConnectorBundle, MonInfluxConnectorPrototype, MonInfluxConnectorObtainer, MonInfluxConnectorTagAddressPrototype>
    {
        public MonInfluxObtainService([NotNull] IMonRuntimeDevice<MonInfluxConnectorPrototype> owner) : base(owner)
        {
        }

        protected override IMonBaseObtainer CreateObtainer(uint updateRate, MonInfluxConnectorTagAddressPrototype address, MonInfluxConnectorPrototype prototype)
        {
            return new MonInfluxConnectorObtainer(updateRate, new MonAggregatedCount(prototype.ItemsPerRequest),
                (IMonRuntimeBlockDevice) Owner, address.GetTagAddressTuple().AsKeys());
        }

        protected override IComparer<IMonBaseObtainer> Comparer => MonDefaultAddressSpaceComparer.Instance;
    }
}
