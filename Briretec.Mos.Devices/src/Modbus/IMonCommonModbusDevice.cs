/*
 * Declares the Modbus settings shared by the device contracts: byte, word and dword ordering,
 * which write functions to use, block sizes for the four data areas, the slave id, bit and string
 * byte ordering, a write bitmask, zero-based addressing and a code page. Each setting is bindable
 * with a fixed index and a verbose name, and is serialized under a short fixed JSON key, so
 * changing a key changes the JSON it reads and writes.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Misc;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.Modbus
{
    [Contracts]
    [VisibleSummaries(VisibleObjectSummaries.InModule)]
    public interface IMonCommonModbusDevice : IMonCommonDevice
    {
        /// <summary>
        /// Binding indexes 10 to 14 are not taken here; the serial and TCP contracts place their
        /// own settings there.
        /// </summary>
        [VerboseName]
        [BindableProperty(Index = 1)]
        [JsonProperty("LBO")]
        bool UseBigEndianByteOrder { get; set; }

        [VerboseName]
        [BindableProperty(Index = 2)]
        [JsonProperty("FWL32")]
        bool FirstWordLowIn32Bit { get; set; }

        [VerboseName]
        [BindableProperty(Index = 3)]
        [JsonProperty("U_F_6")]
        bool UseFunction06ForSingleRegisterWrites { get; set; }

        [VerboseName]
        [BindableProperty(Index = 4)]
        [JsonProperty("U_F_5")]
        bool UseFunction05ForSingleCoilWrites { get; set; }

        /// <summary>
        /// Range allows 1 to 2000 for the coil block sizes and 1 to 125 for the register block
        /// sizes.
        /// </summary>
        [VerboseName]
        [BindableProperty(Index = 5)]
        [Range(MinValue = 1, MaxValue = 2000)]
        [JsonProperty("OC_BS")]
        uint OutputCoilsBlockSize { get; set; }

        [VerboseName]
        [BindableProperty(Index = 6)]
        [Range(MinValue = 1, MaxValue = 2000)]
        [JsonProperty("IC_BS")]
        uint InputCoilsBlockSize { get; set; }

        [VerboseName]
        [BindableProperty(Index = 7)]
        [Range(MinValue = 1, MaxValue = 125)]
        [JsonProperty("IR_BS")]
        uint InternalRegistersBlockSize { get; set; }

        [VerboseName]
        [BindableProperty(Index = 8)]
        [Range(MinValue = 1, MaxValue = 125)]
        [JsonProperty("HR_BS")]
        uint HoldingRegistersBlockSize { get; set; }

        /// <summary>
        /// A byte, so any id from 0 to 255 fits, and no Range narrows it.
        /// </summary>
        [VerboseName]
        [BindableProperty(Index = 9)]
        [JsonProperty("SID")]
        byte SlaveId { get; set; }

        [VerboseName]
        [BindableProperty(Index = 15)]
        [JsonProperty("RBO")]
        bool ReverseBitOrdering { get; set; }

        [VerboseName]
        [BindableProperty(Index = 16)]
        [JsonProperty("FDWL64")]
        bool FirstDwordLowIn64Bit { get; set; }

        [VerboseName]
        [BindableProperty(Index = 19)]
        [JsonProperty("SBINS")]
        bool SwapBytesInString { get; set; }

        [VerboseName]
        [BindableProperty(Index = 20)]
        [JsonProperty("uswrtbitmsk")]
        bool UseWriteBitmask { get; set; }

        [VerboseName]
        [BindableProperty(Index = 21)]
        [JsonProperty("uszrbsadr")]
        bool UseZeroBasedAddressing { get; set; }

        [VerboseName]
        [BindableProperty(Index = 22)]
        [JsonProperty("codepg")]
        int CodePage { get; set; }
    }
}
