using System;
using System.Linq;
using System.Threading.Tasks;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.Runtime.IEC60870.Blocks;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;
using Briretec.Mos.Devices.Runtime.IEC60870.Services;

namespace Briretec.Mos.Devices.Runtime.IEC60870
{
    /// <summary>
    /// What the command paths of the write service lean on: the wait for the station's answer, the
    /// per-address command state, the information object address in the link's size, and the read
    /// commands for the addresses read on request.
    /// </summary>
    public abstract partial class MonIec60870WriteService<TDriver, TDevice>
    {
        /// <summary>
        /// Every command waits for the station's confirmation, at most the device's command wait
        /// time, counted from the moment the command is sent.
        /// </summary>
        protected override MonAwaitExecutionItem CreateAsyncJobStateCore(IMonWriteBlock origin)
        {
            return new MonAwaitExecutionItem(origin, true, (uint) CyclePrototype.CommandWaitTime, MonAwaitExecutionItem.NOT_RUNNING_YET);
        }

        /// <summary>
        /// The command state of the address written by the block, kept in the obtainer's address
        /// information (created on the first command).
        /// </summary>
        private MonCS101AddressInfoHandle GetInfoHandle(MonTagWriteBlock<MonUnit, IMonIOADataAddressPrototype> block)
        {
            var address = block.Addresses[0];
            var obtainService = Owner.GetService<MonIec60870ObtainService<TDriver, TDevice>>();
            if (obtainService == null || !obtainService.TryGetAddressInfo(address, block.UpdateRate, out var info))
                return new MonCS101AddressInfoHandle { ControlInfo = new MonCS101ControlInfo(address) };

            if (!(info.Handle is MonCS101AddressInfoHandle handle))
                info.Handle = handle = new MonCS101AddressInfoHandle { ReadyToRun = true };
            handle.ControlInfo = new MonCS101ControlInfo(address);
            return handle;
        }

        /// <summary>
        /// The information object address, least significant octet first, in the link's size of
        /// IOA (one to three octets).
        /// </summary>
        private static byte[] GetIOABytes(TDriver driver, IMonIOADataAddressPrototype address)
        {
            var size = driver.UnknownMaster.GetApplicationLayerParameters().SizeOfIOA;
            return BitConverter.GetBytes(address.IOA).Take(size).ToArray();
        }

        /// <summary>
        /// Sends one read command (C_RD) per pass for the next address that is due, while no read
        /// or interrogation waits for its answer; a station that does not answer pauses the reads
        /// for MESSAGE_PERIOD.
        /// </summary>
        private async Task SendReadCommandAsync(MonSpecialActionParameters @params)
        {
            var items = Owner.GetService<MonIec60870ObtainService<TDriver, TDevice>>()?.ItemsForRead;
            if (!CyclePrototype.EnableReads || items == null || items.Count == 0)
                return;

            if (_canSendReadCommand > 0)
            {
                if (_lastReadCommandOverflowTime == 0)
                    _lastReadCommandOverflowTime = MonDateTimeUtils.UptimeMilliseconds;
                return;
            }

            if (_lastReadCommandOverflowTime != 0 && !MonDateTimeUtils.IsTimeTo(_lastReadCommandOverflowTime, MESSAGE_PERIOD))
                return;
            _lastReadCommandOverflowTime = 0;

            for (var i = 0; i < items.Count; i++)
            {
                var index = (_readCommandNextIndex + i) % items.Count;
                if (!items.GetValueByIndex(index).IsTimeToRead())
                    continue;

                var ioa = items.GetKeyByIndex(index);
                var block = new MonReadCommandAwaitExecution(ioa);
                var awaitingItem = new MonAwaitExecutionItem(block, false, (uint) CyclePrototype.RequestTimeout, MonAwaitExecutionItem.NOT_RUNNING_YET);
                var driver = Owner.Gcs.GetChannelService<TDriver>().CurrentDriver();
                if (await SendControlCommandAsync(driver, CyclePrototype, CauseOfTransmission.Request, new ReadCommand(ioa), awaitingItem,
                        @params.CancellationToken).ConfigureAwait(false))
                {
                    _canSendReadCommand++;
                    Owner.GetService<IMonAsyncOperationService>()?.AddOperations(new[] { awaitingItem });
                }

                _readCommandNextIndex = (index + 1) % items.Count;
                break;
            }
        }
    }
}
