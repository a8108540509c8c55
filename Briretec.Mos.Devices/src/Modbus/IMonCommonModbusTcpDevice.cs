/*
 * Adds network settings to the primary Modbus contract: host, port, transport, connection timeout,
 * idle interval, transaction threshold and a switch for closing the TCP socket.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Misc;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.Modbus
{
    [Contracts]
    [VisibleSummaries(VisibleObjectSummaries.InModule)]
    public interface IMonCommonModbusTcpDevice : IMonCommonPrimaryModbusDevice
    {
        [VerboseName]
        [BindableProperty(Index = 10)]
        bool CloseTcpSocket { get; set; }

        /// <summary>
        /// Range keeps the port between 1 and 65535, so 0 fails validation.
        /// </summary>
        [VerboseName]
        [BindableProperty(Index = 11)]
        [Range(MinValue = 1, MaxValue = 65535)]
        int Port { get; set; }

        [VerboseName]
        [BindableProperty(Index = 12)] string Host { get; set; }

        [VerboseName]
        [BindableProperty(Index = 13)]
        int ConnectionTimeout { get; set; }

        [VerboseName]
        [BindableProperty(Index = 14)] MonNetworkTransportType Transport { get; set; }

        /// <summary>
        /// Declared long, unlike the int timeout above; no unit is given here.
        /// </summary>
        [VerboseName]
        [BindableProperty(Index = 18)] long MaxConnectionIdleInterval { get; set; }

        [VerboseName]
        [BindableProperty(Index = 19)] int TransactionThreshold { get; set; }
    }
}
