using Briretec.Mos.Core.Security;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Runtime.IEC60870.Connections;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104;

namespace Briretec.Mos.Devices.Runtime.IEC60870.CS104
{
    /// <summary>
    /// One live IEC 104 link of a primary device: the connection and the settings it was opened
    /// with.
    /// </summary>
    public sealed class MonIEC104DeviceBundle : MonIEC60870DriverBundle
    {
        public MonIEC104DeviceBundle(MonRuntimeIEC104PrimaryDevice channel, string host, int port, MonCS104Connection client,
            APCIParameters parameters, bool useSsl, string clientCertificateThumbprint, string customCaCertificateThumbprint,
            MonSslVerificationMode sslVerificationMode, MonModbusOperationMode operationMode, int maxQueueSize, int requestTimeout)
            : base(client)
        {
            Channel = channel;
            Host = host;
            Port = port;
            Client = client;
            Parameters = parameters;
            UseSsl = useSsl;
            ClientCertificateThumbprint = clientCertificateThumbprint;
            CustomCaCertificateThumbprint = customCaCertificateThumbprint;
            SslVerificationMode = sslVerificationMode;
            OperationMode = operationMode;
            MaxQueueSize = maxQueueSize;
            RequestTimeout = requestTimeout;
        }

        /// <summary>
        /// The primary device whose channel this link is.
        /// </summary>
        public MonRuntimeIEC104PrimaryDevice Channel { get; }

        public MonCS104Connection Client { get; }

        /// <summary>
        /// Data transfer is started (STARTDT confirmed).
        /// </summary>
        public override bool StartDT => Client.IsRunning;

        public string Host { get; }

        public int Port { get; }

        public APCIParameters Parameters { get; }

        public bool UseSsl { get; }

        public string ClientCertificateThumbprint { get; }

        public string CustomCaCertificateThumbprint { get; }

        public MonSslVerificationMode SslVerificationMode { get; }

        public MonModbusOperationMode OperationMode { get; }

        public int MaxQueueSize { get; }

        public int RequestTimeout { get; }
    }
}
