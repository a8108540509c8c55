/*
 * Creates obtainers for IEC 60870 addresses and keeps a table, keyed by IOA, of the monitor
 * addresses that are read on request. Monitor addresses get a monitor obtainer built for their
 * ASDU type, and control addresses get a control obtainer; both use an aggregated count of 350,
 * and any other address type throws. The add and remove interceptors keep ItemsForRead in step
 * with the registered request-mode addresses. A restore clears the read timestamp of every entry.
 * InitializeInstance creates the table, so it must run before the interceptors or a restore touch
 * it.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.Collections;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Addresses.Control;
using Briretec.Mos.Devices.IEC60870.Addresses.Monitor;
using Briretec.Mos.Devices.Runtime.IEC60870.Obtainers;
using Briretec.Mos.Devices.Runtime.Properties;
using MoreLinq.Extensions;
using System;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Devices.Runtime.IEC60870.Blocks;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Services
{
    public class MonIec60870ObtainService<TDriver, TDevice> :
            MonObtainService<TDriver, TDevice, MonIEC60870Obtainer<TDriver, TDevice>, IMonIOADataAddressPrototype>
        where TDriver : MonIEC60870DriverBundle
        where TDevice : IMonIEC60870DevicePrototype
    {
        /// <summary>
        /// The IOA is cast to int for the key. An entry lives while at least one request-mode
        /// monitor address with that IOA is registered.
        /// </summary>
        private MonOrderedDictionary<int, MonReadCommandInfo> _itemsForRead;

        public MonIec60870ObtainService([NotNull] IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }

        public override void InitializeInstance()
        {
            base.InitializeInstance();

            _itemsForRead = new MonOrderedDictionary<int, MonReadCommandInfo>(Comparer<int>.Default);
        }

        protected override void RestoreCore(MonRuntimeValueStatus causeOfRestore)
        {
            base.RestoreCore(causeOfRestore);

            // Each entry's last-read timestamp goes back to zero, so its read timing starts over
            // after the restore.
            _itemsForRead.ForEach(x => { x.Value.ResetTimestamp(); });
        }

        protected override IMonBaseObtainer CreateObtainer(uint updateRate,
            IMonIOADataAddressPrototype address, TDevice prototype)
        {
            switch (address)
            {
                case IMonMonitorDataAddressPrototype monitorAddress:
                    return new MonIEC60870MonitorObtainer<TDriver, TDevice>(monitorAddress.ASDUType, updateRate, (IMonRuntimeBlockDevice) Owner,
                        new MonAggregatedCount(350));
                case IMonControlDataAddressPrototype controlAddress:
                    return new MonIEC60870ControlObtainer<TDriver, TDevice>(updateRate, (IMonRuntimeBlockDevice) Owner,
                        new MonAggregatedCount(350));
            }

            // Any address that is neither a monitor nor a control address throws here rather than
            // getting an obtainer.
            throw new ArgumentOutOfRangeException();
        }

        protected override void AfterAddAddressInterceptor(IMonBaseObtainer obtainer,
            IMonIOADataAddressPrototype address, uint newUpdateRate, IMonSomeTag tag)
        {
            base.AfterAddAddressInterceptor(obtainer, address, newUpdateRate, tag);

            // Only monitor addresses in Request read mode are tracked. Control addresses and other
            // read modes never enter the table.
            if (address is IMonMonitorDataAddressPrototype monitorAddress &&
                monitorAddress.ReadMode == MonIEC60870ReadMode.Request)
            {
                // Several tags can share one IOA, so the entry is created on first use and reused
                // afterwards. Example: tags at rates 1000 and 500 on IOA 100 give one entry with
                // Counter 2 and rates [500, 1000].
                if (!_itemsForRead.TryGetValue((int) monitorAddress.IOA, out var readInfo))
                {
                    readInfo = new MonReadCommandInfo();
                    _itemsForRead.Add((int) monitorAddress.IOA, readInfo);
                }

                readInfo.AddOrUpdateReference(newUpdateRate);
                readInfo.Counter++;
            }
        }

        protected override void AfterRemoveAddressInterceptor(IMonBaseObtainer obtainer,
            MonObtainerAddressInfo obtainerInfo, IMonIOADataAddressPrototype address, uint oldUpdateRate,
            IMonSomeTag tag)
        {
            base.AfterRemoveAddressInterceptor(obtainer, obtainerInfo, address, oldUpdateRate, tag);

            if (address is IMonMonitorDataAddressPrototype monitorAddress &&
                monitorAddress.ReadMode == MonIEC60870ReadMode.Request)
            {
                // A remove for an IOA that was never added, or that was already dropped, is
                // ignored.
                if (!_itemsForRead.TryGetValue((int) monitorAddress.IOA, out var readInfo))
                {
                    return;
                }

                readInfo.RemoveOrUpdateReference(oldUpdateRate);
                readInfo.Counter--;
                // Counter and the per-rate references drop together, so both reach zero at once
                // when every add has a matching remove. At that point the IOA leaves the table.
                if (readInfo.Counter == 0)
                {
                    _itemsForRead.Remove((int) monitorAddress.IOA);
                }
            }
        }

        protected override IComparer<IMonBaseObtainer> Comparer => MonDefaultAddressSpaceComparer.Instance;

        /// <summary>
        /// Returns the live table itself, so callers see later adds and removes.
        /// </summary>
        public IMonOrderedDictionary<int, MonReadCommandInfo> ItemsForRead => _itemsForRead;
    }
}
