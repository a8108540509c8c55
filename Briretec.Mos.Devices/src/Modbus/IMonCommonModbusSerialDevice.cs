/*
 * Adds serial line settings to the primary Modbus contract: baud rate, parity, data bits, stop
 * bits, the port id and the ASCII or RTU transmission mode.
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
    public interface IMonCommonModbusSerialDevice : IMonCommonPrimaryModbusDevice
    {
        /// <summary>
        /// Range bounds the baud rate to 300 through 256000 and the data bits to 5 through 8.
        /// </summary>
        [VerboseName]
        [BindableProperty(Index = 10)]
        [Range(MinValue = 300, MaxValue = 256000)]
        int BaudRate { get; set; }

        /// <summary>
        /// Parity and stop bits have no Range; their enums limit the choices.
        /// </summary>
        [VerboseName]
        [BindableProperty(Index = 11)] MonParity Parity { get; set; }

        [VerboseName]
        [BindableProperty(Index = 12)]
        [Range(MinValue = 5, MaxValue = 8)]
        int NumberOfDataBits { get; set; }

        [VerboseName]
        [BindableProperty(Index = 13)] MonStopBits StopBits { get; set; }

        [VerboseName]
        [BindableProperty(Index = 18)] string ComId { get; set; }

        [VerboseName]
        [BindableProperty(Index = 21)] MonModbusSerialTransmissionMode TransmissionMode { get; set; }
    }
}
