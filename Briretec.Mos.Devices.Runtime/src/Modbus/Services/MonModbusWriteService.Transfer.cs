using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Devices.Modbus.Addresses;

namespace Briretec.Mos.Devices.Runtime.Modbus.Services
{
    /// <summary>
    /// The transfers of a block: one request from the lowest to the highest address of the block.
    /// Registers and coils in the span that no value fully covers (gaps, a bit or a byte of a
    /// register) keep their content, read before the write.
    /// </summary>
    public partial class MonModbusWriteService<TDriver, TDevice>
    {
        private async Task WriteRegistersAsync(TDriver driver, TDevice device, IReadOnlyList<object> values,
            IReadOnlyList<MonModbusDataAddressPrototype> addresses, CancellationToken cancellationToken)
        {
            var master = driver.Master;
            var isInternal = addresses[0] is MonInternalRegisterPrototype;
            var start = addresses.Min(x => x.StartAddress);
            var count = (ushort) (addresses.Max(x => x.StartAddress + x.SizeInUnits) - start);

            // A single bit of a holding register goes out as a mask write, so the other bits are
            // left to the device.
            if (!driver.IsServer && device.UseWriteBitmask && addresses.Count == 1 && addresses[0].DataType == MonDataType.Boolean)
            {
                var address = (MonNumericRegisterPrototype) addresses[0];
                var mask = (ushort) (MonRuntimeModbusUtils.EncodeWords(device, address, true, 0)[0] ^ MonRuntimeModbusUtils.EncodeWords(device, address, false, 0)[0]);
                await master.MaskWriteHoldingRegisterAsync(device.SlaveId, (ushort) start, (ushort) ~mask, (bool) values[0] ? mask : (ushort) 0,
                    device.InterRequestDelay, cancellationToken).ConfigureAwait(false);
                return;
            }

            var covered = new bool[count];
            foreach (var address in addresses)
            {
                if (address.DataType != MonDataType.Boolean && address.DataType != MonDataType.Byte)
                {
                    for (var i = 0; i < address.SizeInUnits; i++)
                        covered[address.StartAddress - start + i] = true;
                }
            }

            var words = new ushort[count];
            if (covered.Any(x => !x))
            {
                words = isInternal
                    ? await master.ReadInputRegistersAsync(device.SlaveId, (ushort) start, count, device.InterRequestDelay, cancellationToken).ConfigureAwait(false)
                    : await master.ReadHoldingRegistersAsync(device.SlaveId, (ushort) start, count, device.InterRequestDelay, cancellationToken).ConfigureAwait(false);
            }

            for (var x = 0; x < addresses.Count; x++)
            {
                var address = (MonNumericRegisterPrototype) addresses[x];
                var offset = (int) (address.StartAddress - start);
                var encoded = MonRuntimeModbusUtils.EncodeWords(device, address, values[x], words[offset]);
                Array.Copy(encoded, 0, words, offset, encoded.Length);
            }

            if (isInternal)
            {
                await driver.Server.WriteInternalRegistersAsync(device.SlaveId, (ushort) start, words, cancellationToken).ConfigureAwait(false);
            }
            else if (count == 1 && device.UseFunction06ForSingleRegisterWrites)
            {
                await master.WriteSingleRegisterAsync(device.SlaveId, (ushort) start, words[0], device.InterRequestDelay, cancellationToken).ConfigureAwait(false);
            }
            else
            {
                await master.WriteMultipleRegistersAsync(device.SlaveId, (ushort) start, words, device.InterRequestDelay, cancellationToken).ConfigureAwait(false);
            }
        }

        private async Task WriteCoilsAsync(TDriver driver, TDevice device, IReadOnlyList<object> values,
            IReadOnlyList<MonModbusDataAddressPrototype> addresses, CancellationToken cancellationToken)
        {
            var master = driver.Master;
            var isInput = addresses[0] is MonInputCoilsPrototype;
            var start = addresses.Min(x => x.StartAddress);
            var count = (ushort) (addresses.Max(x => x.StartAddress + x.SizeInUnits) - start);

            var flags = new bool[count];
            if (addresses.Sum(x => x.SizeInUnits) < count)
            {
                flags = isInput
                    ? await master.ReadInputsAsync(device.SlaveId, (ushort) start, count, device.InterRequestDelay, cancellationToken).ConfigureAwait(false)
                    : await master.ReadCoilsAsync(device.SlaveId, (ushort) start, count, device.InterRequestDelay, cancellationToken).ConfigureAwait(false);
            }

            for (var x = 0; x < addresses.Count; x++)
            {
                var value = values[x] is bool[] array ? array : new[] { Convert.ToBoolean(values[x]) };
                Array.Copy(value, 0, flags, addresses[x].StartAddress - start, Math.Min(value.Length, addresses[x].SizeInUnits));
            }

            if (isInput)
            {
                await driver.Server.WriteInputCoilsAsync(device.SlaveId, (ushort) start, flags, cancellationToken).ConfigureAwait(false);
            }
            else if (count == 1 && device.UseFunction05ForSingleCoilWrites)
            {
                await master.WriteSingleCoilAsync(device.SlaveId, (ushort) start, flags[0], device.InterRequestDelay, cancellationToken).ConfigureAwait(false);
            }
            else
            {
                await master.WriteMultipleCoilsAsync(device.SlaveId, (ushort) start, flags, device.InterRequestDelay, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
