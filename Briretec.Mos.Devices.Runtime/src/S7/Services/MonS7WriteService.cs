/*
 * Writes values to an S7 PLC through the Sharp7 client, one grouped block at a time.
 * GetWritingBlockKey decides which addresses may share a block, and GetWritingBlockSizeByKey caps
 * each block's byte size by the device's PDU size. WriteTagsCoreAsync finds the byte span that
 * covers every address in a block. When a Boolean is present, it first reads that span so
 * EncodeBytes gets the current byte. It then encodes each value into one buffer and writes the
 * span in a single call.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Devices.S7;
using Sharp7;
using Briretec.Mos.Devices.S7.Addresses;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.S7.Services
{
    /// <summary>
    /// Provides the write service for Siemens S7 PLCs.
    /// </summary>
    public class MonS7WriteService : MonByteWriteService<MonS7EthernetDriverBundle, MonS7EthernetDevicePrototype, MonS7DataAddressPrototype>
    {
        /// <summary>
        /// Creates the service specifying the Ethernet device that owns the service.
        /// </summary>
        /// <param name="owner">The device that creates this service.</param>
        public MonS7WriteService([NotNull] IMonRuntimeDevice<MonS7EthernetDevicePrototype> owner) : base(owner)
        {
        }

        protected override MonSpanWriteGroupKey GetWritingBlockKey(MonS7EthernetDriverBundle driver,
            MonS7EthernetDevicePrototype device, MonS7DataAddressPrototype address)
        {
            // Every key carries the memory area, so addresses in different areas never share a
            // block.
            var area = (int)MonS7Utils.GetS7PrototypeAddressAreaAlias(address);
            // Data block addresses also key on DbNumber, so two data blocks in the same area are
            // written separately.
            if (address is MonS7DataBlockAddressPrototype dbAddress)
            {
                if (address.DataType.IsArray)
                {
                    // Array keys add type, start address and element count to the area and data
                    // block number.
                    return new MonS7DbArrayAreaKey(area, dbAddress.DbNumber, address.DataType,
                        address.StartAddress, address.NumberOfElements);
                }
                return new MonS7DbAreaKey(area, dbAddress.DbNumber);
            }
            if (address.DataType.IsArray)
            {
                return new MonArrayWriteGroupKey(area, address.DataType,
                    address.StartAddress, address.NumberOfElements);
            }
            return new MonAreaWriteGroupKey(area);
        }

        protected override uint GetWritingBlockSizeByKey(MonSpanWriteGroupKey key,
            MonS7EthernetDevicePrototype prototype)
        {
            // The limit depends only on the PDU size and not on the key.
            return MonS7Utils.GetMaxBlockSizeForPlc(prototype.MaxPduSize);
        }

        protected override async Task WriteTagsCoreAsync(MonS7EthernetDriverBundle driver,
            MonTagWriteBlock<MonSpanWriteGroupKey, MonS7DataAddressPrototype> block,
            MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
        {
            // min ends as the lowest StartAddress and max as the highest EndAddress; for example,
            // addresses 4..7 and 10..11 give min 4 and max 11.
            uint? min = null;
            uint? max = null;

            var needsOldData = false;

            foreach (var address in block.Addresses)
            {
                min = min != null ? Math.Min(min.Value, address.StartAddress) : address.StartAddress;
                max = max != null ? Math.Max(max.Value, address.EndAddress) : address.EndAddress;

                if (address.DataType == MonDataType.Boolean)
                {
                    needsOldData = true;
                }
            }

            int actualCount = -1;
            // With min 4 and max 11 this gives a count of 8 bytes.
            var count = (int)(max - min + 1);
            var result = new byte[count];
            byte[] cachedValues = null;

            // Area and data block number come from the first address, because the grouping key
            // puts only addresses with the same area and data block in one block.
            var type = MonS7Utils.GetS7PrototypeAddressAreaAlias(block.Addresses[0]);
            var areaIndex = type.GetS7AreaByMemoryType();
            int dbNumber = 0;

            if (block.Addresses[0] is MonS7DataBlockAddressPrototype blockAddress)
            {
                dbNumber = blockAddress.DbNumber;
            }

            // EncodeBytes receives the byte already in the PLC for Boolean values, so the span is
            // read before anything is encoded.
            if (needsOldData)
            {
                cachedValues = new byte[count];
                await driver.Client.ReadAreaAsync(areaIndex, dbNumber,
                    (int)min.Value, count, S7Consts.S7WLByte, cachedValues, cancellationToken)
                    .ConfigureAwait(false);
            }

            for (int x = 0; x < block.Addresses.Count; x++)
            {
                var address = block.Addresses[x];
                var value = block.Values[x];

                var blockOffset = address.StartAddress - min;
                byte? oldValue = null;

                if (cachedValues != null)
                {
                    oldValue = cachedValues[(int)blockOffset];
                }

                var array = MonS7RuntimeUtils.EncodeBytes(address, value, oldValue);

                // After each copy, a later Boolean in the same byte gets a cached byte that
                // already holds the bits encoded before it.
                if (oldValue != null)
                {
                    // Put the block values back into the cache.
                    Array.Copy(array, 0, cachedValues, (int)blockOffset, array.Length);
                }

                // Find the last byte written in this block for the response.
                var lastByte = (address.StartAddress + array.Length - 1);
                // With start 10, two encoded bytes and min 4, lastByte is 11, lastIndex 7 and
                // resultLength 8.
                var lastIndex = (lastByte - min);
                var resultLength = lastIndex + 1;

                actualCount = Math.Max(actualCount, (int)resultLength);

                Array.Copy(array, 0, result, (int)blockOffset, array.Length);
            }

            // If the encoded bytes end before max, the trailing bytes are cut off so that
            // unencoded zeros are not written to the PLC.
            if (actualCount < count)
            {
                result = result.Take(actualCount).ToArray(); // Recreate the managed result array.
            }

            try
            {
                // All encoded values go out in one write starting at min, and every tag in the
                // block gets the same result.
                await driver.Client.WriteAreaAsync(areaIndex, dbNumber, (int)min.Value,
                    result.Length, S7Consts.S7WLByte, result, cancellationToken)
                    .ConfigureAwait(false);

                // If reaching here, all values were set in the PLC.
                block.SetResults(MonValueStatus.Ok, DateTime.UtcNow);
            }
            catch (Sharp7.S7Exception s7)
            {
                // Communication errors are rethrown unchanged; other S7 errors fail only this
                // block, with an out-of-range status or Bad.
                var e = new MonS7SpecificException(s7.ErrorCode);
                if (e.IsCommunicationError()) throw;

                var status = e.IsOutOfRangeError() ? MonValueStatus.OpcUaStatusBadOutOfRange : MonValueStatus.Bad;
                throw new MonWriteBlockFailedException(e.Message, e, status);
            }
        }

        protected override Task ExecuteCommandCoreAsync(MonS7EthernetDriverBundle driver,
            MonCommandWriteBlock block, MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
        {
            // Command blocks are not supported for S7 devices.
            throw new NotSupportedException();
        }
    }
}
