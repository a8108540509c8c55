/*
 * Combines the common primary device and IEC 60870 device contracts. It adds the link-level sizes:
 * octet counts for the common address, cause of transmission and object address, the largest ASDU
 * size, the originator address and a maximum queue size serialized under the JSON key mxqusz.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Assembler;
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
    public interface IMonCommonIEC60870PrimaryDevice : IMonCommonPrimaryDevice, IMonCommonIEC60870Device
    {
        [BindableProperty(Index = 28)]
        MonSizeOfCA SizeOfCA { get; set; }

        [BindableProperty(Index = 29)]
        MonSizeOfCOT SizeOfCOT { get; set; }

        /// <summary>
        /// Only this size allows three octets; the CA and COT sizes stop at two.
        /// </summary>
        [BindableProperty(Index = 30)]
        MonSizeOfIOA SizeOfIOA { get; set; }

        [BindableProperty(Index = 31)]
        int MaxASDUSize { get; set; }

        [BindableProperty(Index = 32)]
        int OriginatorAddress { get; set; }

        [BindableProperty(Index = 18050)]
        [JsonProperty("mxqusz")]
        int MaxQueueSize { get; set; }
    }
}
