/*
 * Describes an IEC 60870-5-104 primary device: the TCP host and port, the protocol timers T0 to T3
 * and the window counts K and W, TLS settings with a verification mode and two certificate
 * bundles, and the operation mode and write handling. It builds on the shared IEC 60870 primary
 * contract, so the addressing sizes and interrogation schedules come from there.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Misc;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.Common;
using Briretec.Mos.Devices.Modbus;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.IEC60870.CS104
{
    [Contracts]
    public interface IMonCommonIEC104PrimaryDevice : IMonCommonIEC60870PrimaryDevice
    {
        [BindableProperty]
        string Host { get; set; }

        [BindableProperty]
        ushort Port { get; set; }

        /// <summary>
        /// The timers are plain ints with no Range attribute, so this contract declares no bounds
        /// for them.
        /// </summary>
        [BindableProperty]
        int T0 { get; set; }

        [BindableProperty]
        int T1 { get; set; }

        [BindableProperty]
        int T2 { get; set; }

        [BindableProperty]
        int T3 { get; set; }

        [BindableProperty]
        int K { get; set; }

        [BindableProperty]
        int W { get; set; }

        [BindableProperty]
        bool UseSsl { get; set; }

        [BindableProperty]
        MonSslVerificationMode SslVerificationMode { get; set; }

        [BindableProperty]
        MonX509Bundle CustomCaCertificate { get; set; }

        [BindableProperty]
        MonX509Bundle ClientCertificate { get; set; }

        /// <summary>
        /// Reuses the Modbus operation mode enum, Master 0 or Slave 1, under the JSON key opmod.
        /// </summary>
        [BindableProperty]
        [JsonProperty("opmod")]
        MonModbusOperationMode OperationMode { get; set; }

        /// <summary>
        /// Shares both the wrthndl JSON key and the enum with the primary Modbus device contract.
        /// </summary>
        [BindableProperty]
        [JsonProperty("wrthndl")]
        MonWriteHandlingType WriteHandling { get; set; }
    }
}
