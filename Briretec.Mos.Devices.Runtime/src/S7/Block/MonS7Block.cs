using System;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.S7;
using Briretec.Mos.Devices.S7.Addresses;
using Sharp7;

namespace Briretec.Mos.Devices.Runtime.S7.Block
{
    /// <summary>
    /// A polling group over one span of one PLC memory area: the span is read in one request and
    /// each address takes its bytes from it.
    /// </summary>
    public abstract class MonS7Block : MonSpanGroup<MonS7EthernetDriverBundle, MonS7EthernetDevicePrototype, MonS7DataAddressPrototype>
    {
        protected MonS7Block([NotNull] IMonRuntimeDeviceBase owner) : base(owner)
        {
        }

        /// <summary>
        /// Reads Length bytes from Start of the block's area into bytes.
        /// </summary>
        protected abstract Task ReadAreaAsync(MonS7EthernetDriverBundle bundle, byte[] bytes, CancellationToken cancellationToken);

        protected abstract string GetAreaDisplayText();

        protected override async Task<MonAddressValueSetCollection> PollCoreAsync(MonPollOptions<MonS7EthernetDevicePrototype, MonS7EthernetDriverBundle> @params)
        {
            var bytes = new byte[Length];
            try
            {
                await ReadAreaAsync(@params.Driver, bytes, @params.CancellationToken).ConfigureAwait(false);
            }
            catch (S7Exception e) when (new MonS7SpecificException(e.ErrorCode).IsOutOfRangeError())
            {
                // A span past the end of the PLC memory fails this group only.
                throw new MonPollingGroupException($"{GetAreaDisplayText()} {Start}..{End}: {e.Message}", e, MonValueStatus.BadOutOfRange, DateTime.UtcNow);
            }

            var utcNow = DateTime.UtcNow;
            var result = new MonAddressValueSetCollection(Addresses.Count);
            foreach (var item in Addresses)
            {
                var address = item.Key;
                var raw = new byte[address.SizeInUnits];
                Buffer.BlockCopy(bytes, (int) (address.StartAddress - Start), raw, 0, raw.Length);

                // A Boolean is one bit of its byte.
                var decoded = address.DataType == MonDataType.Boolean
                    ? BitConverter.GetBytes(((raw[0] >> (int) address.BitIndex) & 1) != 0)
                    : MonS7RuntimeUtils.ProcessBytes(raw, address);
                var value = MonRawValueState.CreateFromBytes(address.DataType, decoded, MonValueStatus.Ok, utcNow, null);
                result.Add(new MonAddressValueSet(address, value, item.Value));
            }

            return result;
        }
    }
}
