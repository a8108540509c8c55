/*
 * Gathers the control addresses of an IEC 60870 device and follows their pending writes to
 * completion. Only addresses that implement the control address interface are accepted. They are
 * grouped by MonIEC60870ControlGroup, and this obtainer reads no unsolicited values. When a queued
 * write block finishes, the CS101 handle on the matching address info is marked ready to run. A
 * restore discards every handle, so no flag survives it.
 */
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Addresses.Control;
using Briretec.Mos.Devices.Runtime.IEC60870.Blocks;
using Briretec.Mos.Devices.Runtime.Properties;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Obtainers
{
    /// <summary>
    /// Control data obtainer.
    /// </summary>
    /// <typeparam name="TDriver">The type of the driver.</typeparam>
    /// <typeparam name="TDevice">The type of the device.</typeparam>
    public sealed class MonIEC60870ControlObtainer<TDriver, TDevice> : MonIEC60870Obtainer<TDriver, TDevice>
        where TDriver : MonIEC60870DriverBundle
        where TDevice : IMonIEC60870DevicePrototype
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonIEC60870ControlObtainer{TDriver, TDevice}"/> class.
        /// </summary>
        /// <param name="updateRate">The update rate.</param>
        /// <param name="owner">The runtime device.</param>
        /// <param name="constraint"></param>
        public MonIEC60870ControlObtainer(uint updateRate, IMonRuntimeBlockDevice owner, MonAggregatedCount constraint)
            : base(updateRate, owner, constraint)
        {
        }

        /// <summary>
        /// The signal stays off for any address that is not a control address. The obtain service
        /// sends monitor addresses to the monitor obtainer instead.
        /// </summary>
        protected override void CanBeAttachedCore(IMonIOADataAddressPrototype address, MonImmutableTrue signal)
        {
            if (address is IMonControlDataAddressPrototype)
            {
                signal.TurnOn();
            }
        }

        public override void Restore(MonRuntimeValueStatus causeOfRestore)
        {
            base.Restore(causeOfRestore);

            // Clearing each handle after the base restore means no handle and no ReadyToRun flag
            // set before the restore carries over.
            foreach (var (_, info) in Addresses)
            {
                info.Handle = null;
            }
        }

        protected override MonObtainCapabilities GetObtainCapabilities(TDevice device)
        {
            // Always reports OnlyAdded, whatever device is passed; the device argument is not
            // read.
            return MonObtainCapabilities.OnlyAdded;
        }

        protected override MonAggregatedCountGroup<TDriver, TDevice, IMonIOADataAddressPrototype, int> GetGroupInstance()
        {
            return new MonIEC60870ControlGroup<TDriver, TDevice>(Owner);
        }

        /// <summary>
        /// Returns false to opt this obtainer out of interval handling in the base class.
        /// </summary>
        protected override bool RespectInterval => false;

        public override int Order => 0;

        /// <summary>
        /// Gets the up values.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="device">The device.</param>
        /// <param name="data">The data.</param>
        protected override void GetUnsolicitedValues(TDriver driver, TDevice device,
            IList<MonAddressValueSetCollection> data)
        {
        }

        /// <summary>
        /// Runs the base handling first, then looks only at finished items whose origin is a write
        /// block over IOA addresses. The block's first address identifies the command.
        /// </summary>
        protected override void CheckAsyncOperationsCore(IList<MonAwaitExecutionItem> readyList,
            IList<MonAddressValueSetCollection> data)
        {
            base.CheckAsyncOperationsCore(readyList, data);

            foreach (var awaitItem in readyList)
            {
                if (awaitItem.Origin is MonTagWriteBlock<MonUnit, IMonIOADataAddressPrototype> writeDataBlock)
                {
                    var address = writeDataBlock.Addresses[0];
                    // An item is skipped without a message when its first address is null, when
                    // the address has no info registered in this obtainer, or when the handle is
                    // not a CS101 handle.
                    if (address == null)
                    {
                        continue;
                    }

                    if (!TryGetInfo(address, out var addressInfo))
                    {
                        continue;
                    }

                    if (addressInfo.Handle is MonCS101AddressInfoHandle info)
                    {
                        // Only the restore above resets this flag, and it does so by dropping the
                        // whole handle.
                        info.ReadyToRun = true;
                    }
                }
            }
        }
    }
}
