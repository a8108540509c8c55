/*
 * Declares S7 connection settings: connection type, maximum PDU size, rack, slot, host, connection
 * and request timeouts, port, and a code page serialized as codepg. The codepg key matches the one
 * the Modbus code page setting uses.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Misc;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.S7
{
    public interface IMonCommonS7Device
    {
        [VerboseName]
        [BindableProperty(Index = 1)]
        MonS7ConnectionType ConnectionType { get; set; }

        [VerboseName]
        [BindableProperty(Index = 2)]
        MonS7PduSizes MaxPduSize { get; set; }

        /// <summary>
        /// Rack, slot and port are plain ints with no Range.
        /// </summary>
        [VerboseName]
        [BindableProperty(Index = 3)] int Rack { get; set; }

        [VerboseName]
        [BindableProperty(Index = 4)] int Slot { get; set; }
        [VerboseName]
        [BindableProperty(Index = 5)] string Host { get; set; }
        [VerboseName]
        [BindableProperty(Index = 6)] int ConnectionTimeout { get; set; }
        [VerboseName]
        [BindableProperty(Index = 7)] int RequestTimeout { get; set; }
        [VerboseName]
        [BindableProperty(Index = 8)] int Port { get; set; }
        [VerboseName]
        [BindableProperty(Index = 9)]
        [JsonProperty("codepg")] int CodePage { get; set; }
    }
}
