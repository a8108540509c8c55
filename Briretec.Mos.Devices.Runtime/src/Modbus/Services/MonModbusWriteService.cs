/*
 * Groups Modbus tag writes into blocks, sends each block through the driver, and turns failures
 * into write statuses. GetWritingBlockKey picks a grouping key per address,
 * GetWritingBlockSizeByKey caps block size by the key's area, and WriteTagsCoreAsync writes a
 * block by the kind of its first address. A finished write marks the whole block Good, while
 * timeouts and slave exceptions become job or block failures.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;
using Briretec.Mos.Devices.Runtime.Properties;

namespace Briretec.Mos.Devices.Runtime.Modbus.Services
{
    /// <summary>
    /// Service for writing blocks to memory.
    /// </summary>
    public partial class MonModbusWriteService<TDriver, TDevice> :
        MonByteWriteService<TDriver, TDevice, MonModbusDataAddressPrototype>
        where TDriver : IMonModbusDriverBundle
        where TDevice : IMonDevicePrototype, IMonModbusDevicePrototype
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owning device.</param>
        public MonModbusWriteService([NotNull] IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }

        /// <inheritdoc />
        protected override MonSpanWriteGroupKey GetWritingBlockKey(TDriver driver, TDevice device,
            MonModbusDataAddressPrototype address)
        {
            // The area is kept as an int so it can be stored in the keys and compared with the
            // literal 3 below.
            var area = (int)MonModbusUtils.GetAreaByAddress(address);
            if (address.DataType.IsArray)
            {
                // Array addresses get a key that also carries data type, start address and element
                // count, unlike the area-only key.
                return new MonArrayWriteGroupKey(area,
                    address.DataType, address.StartAddress, address.NumberOfElements);
            }

            // The bitmask key applies only when the driver is a client, the device enables
            // UseWriteBitmask, the area is 3 and the value is Boolean; its key also holds the
            // start address.
            if (!driver.IsServer && device.UseWriteBitmask && area == 3 &&
                address.DataType == MonDataType.Boolean)
            {
                return new MonMaskBitWriteGroupKey(area, address.StartAddress);
            }

            // Every other address is keyed by its area alone.
            return new MonAreaWriteGroupKey(area);
        }

        /// <inheritdoc />
        protected override uint GetWritingBlockSizeByKey(MonSpanWriteGroupKey key, TDevice prototype)
        {
            // The key's area is cast back to MonModbusAddressType to look up that area's maximum
            // block size for this device.
            return MonModbusUtils.GetMaxBlockSize((MonModbusAddressType)((MonAreaWriteGroupKey)key).Area, prototype);
        }

        /// <inheritdoc />
        protected override Task ExecuteCommandCoreAsync(TDriver driver, MonCommandWriteBlock block,
            MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
        {
            // Command blocks are not handled here; any call throws.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        protected override async Task WriteTagsCoreAsync(TDriver driver, MonTagWriteBlock<MonSpanWriteGroupKey,
            MonModbusDataAddressPrototype> block, MonAwaitExecutionItem awaitingItem,
            CancellationToken cancellationToken)
        {
            try
            {
                // Only the first address picks the write path, so the block must not be empty, and
                // all its addresses are treated as that same kind.
                switch (block.Addresses[0])
                {
                    case MonInternalRegisterPrototype _:
                    {
                        // Internal registers are written only in server mode; a client gets
                        // NotSupportedException.
                        if (driver.IsServer)
                            await this.WriteRegistersAsync(driver, this.CyclePrototype, block.Values,
                                block.Addresses,
                                cancellationToken).ConfigureAwait(false);
                        else
                        {
                            throw new NotSupportedException();
                        }

                        break;
                    }
                    // Holding registers are written the same way in client and server mode.
                    case MonHoldingRegisterPrototype _:
                        await this.WriteRegistersAsync(driver, this.CyclePrototype, block.Values, block.Addresses,
                            cancellationToken).ConfigureAwait(false);
                        break;
                    case MonInputCoilsPrototype _:
                    {
                        // Input coils, like internal registers, can be written only in server
                        // mode.
                        if (driver.IsServer)
                            await this.WriteCoilsAsync(driver, this.CyclePrototype, block.Values, block.Addresses,
                                cancellationToken).ConfigureAwait(false);
                        else
                        {
                            throw new NotSupportedException();
                        }

                        break;
                    }
                    case MonOutputCoilsPrototype _:
                        await this.WriteCoilsAsync(driver, this.CyclePrototype, block.Values, block.Addresses,
                            cancellationToken).ConfigureAwait(false);
                        break;
                    default:
                        throw new NotSupportedException();
                }

                // Results are set only once the write returned without throwing, stamped with the
                // current UTC time.
                block.SetResults(MonValueStatus.Good, DateTime.UtcNow);
            }
            catch (TimeoutException e)
            {
                // Only on a TCP channel that keeps its socket open does a timeout mark
                // communication down and fail the job with BadTimeout; otherwise it is rethrown
                // unchanged.
                if (this.Owner.Gcs.IsChannel<MonRuntimeModbusTcpDevice>()
                    && !this.Owner.Gcs.ChannelPrototype<MonModbusTcpDevicePrototype>().CloseTcpSocket)
                {
                    Owner.DiagnosticService.SetCommunicationState(false);
                    throw new MonWriteJobFailedException(e.Message, e, MonValueStatus.BadTimeout);
                }

                throw;
            }
            catch (SlaveException e)
            {
                MonValueStatus status;
                // A new SlaveException built from the original message becomes the inner exception
                // of the failure thrown below.
                var slaveException = new SlaveException(e.SlaveExceptionMessage);
                switch (e.SlaveExceptionCode)
                {
                    case (byte)MonModbusExceptionCode.IllegalDataAddress:
                        status = MonValueStatus.BadOutOfRange;
                        break;
                    case (byte)MonModbusExceptionCode.GatewayTargetDeviceFailedToRespond:
                        // A gateway that got no answer from its target fails the whole job with
                        // Bad, not just this block.
                        throw new MonWriteJobFailedException(Resources.ModbusWriteService_DeviceIsNotPresentOnGateway,
                            slaveException, MonValueStatus.Bad);
                    default:
                        status = MonValueStatus.Bad;
                        break;
                }

                // Illegal data address yields BadOutOfRange; any other code yields Bad, both as
                // block failures.
                throw new MonWriteBlockFailedException(slaveException.Message, slaveException, status);
            }
        }
    }
}
