/*
 * Declares settings shared by IEC 60870 devices. Three scheduled activities, time sync, general
 * interrogation and counter interrogation, each have an interval, a Disabled or Periodically mode
 * and a connect-time initialization switch. Alongside them sit a test interval and mode, a read
 * switch, the common address, a discard-oldest flag and a command wait time. Only the last two
 * carry short JSON keys.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Transactions;
using System;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Misc;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.IEC60870
{
    [Contracts]
    public interface IMonCommonIEC60870Device : IMonCommonDevice
    {
        /// <summary>
        /// Interval and mode form a pair for each activity; the interval has no unit or bounds
        /// declared here.
        /// </summary>
        [BindableProperty(Index = 11)]
        int TimeSyncInterval { get; set; }

        [BindableProperty(Index = 12)]
        MonIEC60870Schedule TimeSyncMode { get; set; }

        [BindableProperty(Index = 13)]
        string DeviceTimeZone { get; set; }

        [BindableProperty(Index = 14)]
        MonIEC60870Initialization TimeSyncInitialization { get; set; }

        [BindableProperty(Index = 15)]
        int GIInterval { get; set; }

        [BindableProperty(Index = 16)]
        MonIEC60870Schedule GIMode { get; set; }

        [BindableProperty(Index = 17)]
        MonIEC60870Initialization GIInitialization { get; set; }

        [BindableProperty(Index = 18)]
        int CIInterval { get; set; }

        [BindableProperty(Index = 19)]
        MonIEC60870Schedule CIMode { get; set; }

        [BindableProperty(Index = 20)]
        MonIEC60870Initialization CIInitialization { get; set; }

        /// <summary>
        /// Test has an interval and a mode but no initialization setting, unlike the three
        /// activities above.
        /// </summary>
        [BindableProperty(Index = 22)]
        int TestInterval { get; set; }

        [BindableProperty(Index = 23)]
        MonIEC60870Schedule TestMode { get; set; }

        [BindableProperty(Index = 24)]
        bool EnableReads { get; set; }

        [BindableProperty(Index = 28)]
        int CommonAddress { get; set; }

        [BindableProperty(Index = 18051)]
        [JsonProperty("disold")]
        bool DiscardOldest { get; set; }

        [BindableProperty(Index = 18057)]
        [JsonProperty("cmwttime")]
        int CommandWaitTime { get; set; }
    }
}
