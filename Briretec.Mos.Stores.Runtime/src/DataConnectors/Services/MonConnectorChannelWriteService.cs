/*
 * Write service for connector channels that supports no writes. Command execution and tag writing
 * both throw NotSupportedException for any block, so this service never uses the driver.
 */
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonConnectorChannelWriteService<TDevice, TAddress> :
        MonWriteService<MonDbConnectorDriverBase, TDevice, MonUnit, TAddress>
        where TDevice : IMonDevicePrototype
        where TAddress : IMonDataAddressPrototype
    {
        public MonConnectorChannelWriteService(IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }

        /// <summary>
        /// Every command block fails immediately; the driver, awaiting item and cancellation token
        /// are left unused.
        /// </summary>
        protected override Task ExecuteCommandCoreAsync(MonDbConnectorDriverBase driver, MonCommandWriteBlock block,
            MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Tag write blocks also always throw instead of being passed to the driver.
        /// </summary>
        protected override Task WriteTagsCoreAsync(MonDbConnectorDriverBase driver,
            MonTagWriteBlock<MonUnit, TAddress> block, MonAwaitExecutionItem awaitingItem,
            CancellationToken cancellationToken)
        {
            throw new System.NotSupportedException();
        }
    }
}
