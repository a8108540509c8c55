/*
 * Base for Modbus polling groups that read one contiguous span in a single request and split the
 * result into a value for each bound address. Subclasses supply the read and the per-address
 * slicing, which PollCoreAsync calls in that order. A shared flag lets a server-side driver skip
 * ordinary polls until initialization, a new attachment or RefreshDataWhenServer asks for fresh
 * data.
 */
#region Usings
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Devices.Properties;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;
using Briretec.Mos.Devices.Runtime.Modbus.Blocks;
#endregion
namespace Briretec.Mos.Devices.Runtime.Modbus.Blocks
{
    /// <summary>
    /// Modbus block base class.
    /// </summary>
    /// <typeparam name="TDriver">Driver.</typeparam>
    /// <typeparam name="TAddress">Address.</typeparam>
    /// <typeparam name="TData">Data.</typeparam>
    /// <typeparam name="TDevice">Device.</typeparam>
    public abstract class MonModbusBlock<TDriver, TAddress, TData, TDevice> : MonSpanGroup<TDriver, TDevice, MonModbusDataAddressPrototype>, IMonModbusBlock
        where TDriver : IMonModbusDriverBundle
        where TAddress : MonModbusDataAddressPrototype
        where TDevice : IMonModbusDevicePrototype
    {
        /// <summary>
        /// Starts true so the first poll reads; cleared after every read attempt, whether it
        /// succeeds or fails.
        /// </summary>
        bool _refreshDataWhenServer = true;

        /// <summary>
        /// Constructor
        /// </summary>
        protected MonModbusBlock(IMonRuntimeDeviceBase owner, string areaDisplayName)
            : base(owner)
        {
            AreaDisplayName = areaDisplayName ?? throw new ArgumentNullException(nameof(areaDisplayName));
        }
        protected override void InitializeCore(MonSpanGroupOptions<MonModbusDataAddressPrototype> options)
        {
            base.InitializeCore(options);
            _refreshDataWhenServer = true;
        }
        protected override void AfterAttachInterceptor(MonObtainerModifyInfo<MonModbusDataAddressPrototype> attachInfo)
        {
            base.AfterAttachInterceptor(attachInfo);
            // A newly attached address has no value yet, so a server-side driver must read the
            // span again.
            _refreshDataWhenServer = true;
        }
        protected sealed async override Task<MonAddressValueSetCollection> PollCoreAsync(MonPollOptions<TDevice, TDriver> @params)
        {
            // For a server driver, an ordinary poll returns null without reading when nothing has
            // asked for fresh data; refresh polls and non-server drivers always read.
            if (@params.Driver.IsServer && !@params.IsRefresh &&
                !_refreshDataWhenServer)
                return null;
            var proto = (IMonModbusDevicePrototype)@params.Device;
            try
            {
                var rawData = await ThrowOrReadModbusRegistersAsync(proto, @params.Driver, @params.CancellationToken).ConfigureAwait(false);
                var addressValueSets = new MonAddressValueSetCollection(Addresses.Count);
                // One timestamp for the whole batch, so every address from this poll carries the
                // same UTC time.
                var utcNow = DateTime.UtcNow;
                foreach (var item in Addresses)
                {
                    var addr = item.Key;
                    var rawBytes = GetBytes((TAddress)addr, rawData, proto);
                    var rawState = MonRawValueState.CreateFromBytes(addr.DataType, rawBytes, MonValueStatus.Ok, utcNow, null);
                    addressValueSets.Add(new MonAddressValueSet(addr, rawState, item.Value));
                }
                return addressValueSets;
            }
            catch (TimeoutException exc)
            {
                // Only a Modbus TCP channel whose prototype does not close the socket gets a
                // wrapped exception with BadTimeout; a TCP channel that closes it, and any other
                // channel, get the original TimeoutException.
                if (Owner.Gcs.IsChannel<MonRuntimeModbusTcpDevice>())
                {
                    if (Owner.Gcs.ChannelPrototype<MonModbusTcpDevicePrototype>().CloseTcpSocket)
                        throw;
                    throw new MonObtainerException(
                        string.Format(Resources.MonModbusAggregator_CantReadDataBeginingWithUpTo,
                            AreaDisplayName, Start, End, exc.Message),
                            exc, MonValueStatus.BadTimeout, DateTime.UtcNow);
                }
                throw;
            }
            catch(SlaveException exc)
            {
                var utcNow = DateTime.UtcNow;
                var dvStat = MonValueStatus.Bad;
                // Code 2 marks the values BadOutOfRange, code 11 is reported as a device missing
                // behind the gateway, and any other code keeps the general Bad status.
                switch (exc.SlaveExceptionCode)
                {
                    // Illegal data address
                    case 2:
                        dvStat = MonValueStatus.BadOutOfRange;
                        break;
                    // Gateway target device failed to respond
                    case 11:
                        // Leaves as a new SlaveException with only a resource message, skipping
                        // the polling-group wrapper below.
                        throw new SlaveException(Devices.Runtime.Properties.Resources.ModbusWriteService_DeviceIsNotPresentOnGateway); 
                }
                // The slave code is shown in hex, so code 3 becomes " (Error Code: 0x3)".
                throw new MonPollingGroupException(
                    string.Format(Resources.MonModbusAggregator_CantReadDataBeginingWithUpTo, AreaDisplayName, Start, End, string.Format(" (Error Code: 0x{0:X})", exc.SlaveExceptionCode)),
                    exc, dvStat, utcNow);
            }
            finally
            {
                // Also runs after each failure, so a failed read does not keep a server driver
                // reading on every poll.
                _refreshDataWhenServer = false;
            }
        }
        public void RefreshDataWhenServer()
        {
            _refreshDataWhenServer = true;
        }
        protected string AreaDisplayName { get; }
        /// <summary>
        /// Reads the raw data for the whole span; the subclasses shown index it by each address's
        /// offset from Start.
        /// </summary>
        protected abstract Task<TData> ThrowOrReadModbusRegistersAsync(IMonModbusDevicePrototype proto, TDriver bundle, CancellationToken cancellationToken);
        protected abstract byte[] GetBytes(TAddress address, TData inputBytes, IMonModbusDevicePrototype modbusProt);
    }
}
