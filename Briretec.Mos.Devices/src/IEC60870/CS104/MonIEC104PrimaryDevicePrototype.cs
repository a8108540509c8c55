/*
 * Captures the connection, timing, window, TLS and write settings of an existing IEC 104 primary
 * device so that equivalent devices can be built from them later. The internal constructor reads
 * each setting from the source device, while the JSON constructor restores only the identity,
 * child prototypes and settings, leaving Json.NET to set the remaining values through the public
 * setters. To instantiate, the base prototype calls CreateObject to get an empty device from the
 * target group, then Fill to apply the stored values. Both certificate bundles pass through Copy()
 * when captured and again when applied, and a null bundle stays null.
 */
using Briretec.Common;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Devices.Common;
using Briretec.Mos.Devices.Modbus;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.IEC60870.CS104
{
    public sealed class MonIEC104PrimaryDevicePrototype : MonIEC60870PrimaryDevicePrototype<IMonDeviceGroup, MonIEC104PrimaryDevice>, IMonIEC104PrimaryDevicePrototype
    {
        /// <summary>
        /// Takes a snapshot of the source device's values at construction time, so later changes to
        /// the device are not reflected in this prototype.
        /// </summary>
        internal MonIEC104PrimaryDevicePrototype(MonIEC104PrimaryDevice original, MonPrototypeSettings settings) : base(original, settings)
        {
            this.Host = original.Host;
            this.Port = original.Port;

            this.T0 = original.T0;
            this.T1 = original.T1;
            this.T2 = original.T2;
            this.T3 = original.T3;

            this.K = original.K;
            this.W = original.W;

            this.UseSsl = original.UseSsl;
            this.SslVerificationMode = original.SslVerificationMode;
            // A missing CA bundle is kept as null instead of calling Copy() on it.
            this.CustomCaCertificate = original.CustomCaCertificate?.Copy();
            this.ClientCertificate = original.ClientCertificate?.Copy();

            this.OperationMode = original.OperationMode;
            this.WriteHandling = original.WriteHandling;
        }

        /// <summary>
        /// Used only for deserialization; every property not passed here keeps its default until
        /// Json.NET assigns it from the serialized data.
        /// </summary>
        [JsonConstructor]
        private MonIEC104PrimaryDevicePrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings) { }

        /// <summary>
        /// The group must implement IMonDeviceGroupInternal; any other IMonDeviceGroup makes the
        /// cast throw InvalidCastException before a device is created.
        /// </summary>
        protected override MonIEC104PrimaryDevice CreateObject(IMonDeviceGroup owner, MonTextId newId, MonInstanceOptions options)
        {
            return ((IMonDeviceGroupInternal)owner).CreateDeviceInternal<MonIEC104PrimaryDevice>(newId, options);
        }

        /// <summary>
        /// Runs on the device returned by CreateObject.
        /// </summary>
        protected override void Fill(MonIEC104PrimaryDevice newObject)
        {
            // The base class applies its shared settings first, and this class's settings are
            // assigned afterwards.
            base.Fill(newObject);

            newObject.Host = this.Host;
            newObject.Port = this.Port;

            newObject.T0 = this.T0;
            newObject.T1 = this.T1;
            newObject.T2 = this.T2;
            newObject.T3 = this.T3;

            newObject.K = this.K;
            newObject.W = this.W;

            newObject.UseSsl = this.UseSsl;
            newObject.SslVerificationMode = this.SslVerificationMode;
            // The bundle goes through Copy() here as well, so each call to Fill applies the result
            // of its own Copy() call instead of the prototype's stored reference.
            newObject.CustomCaCertificate = this.CustomCaCertificate?.Copy();
            newObject.ClientCertificate = this.ClientCertificate?.Copy();

            newObject.OperationMode = this.OperationMode;
            newObject.WriteHandling = this.WriteHandling;
        }

        private string host;
        public string Host { get => this.host; set => this.host = value; }

        private ushort port;
        public ushort Port { get => this.port; set => this.port = value; }

        private int t0;
        public int T0 { get => this.t0; set => this.t0 = value; }

        private int t1;
        public int T1 { get => this.t1; set => this.t1 = value; }

        private int t2;
        public int T2 { get => this.t2; set => this.t2 = value; }

        private int t3;
        public int T3 { get => this.t3; set => this.t3 = value; }

        private int k;
        public int K { get => this.k; set => this.k = value; }

        private int w;
        public int W { get => this.w; set => this.w = value; }

        private bool useSsl;
        public bool UseSsl { get => this.useSsl; set => this.useSsl = value; }

        private MonSslVerificationMode sslVerificationMode;
        public MonSslVerificationMode SslVerificationMode { get => this.sslVerificationMode; set => this.sslVerificationMode = value; }

        /// <summary>
        /// Null when the source device had no custom CA bundle.
        /// </summary>
        private MonX509Bundle customCaCertificate;
        public MonX509Bundle CustomCaCertificate
        {
            get => this.customCaCertificate;
            set
            {
                this.customCaCertificate = value;
            }
        }

        /// <summary>
        /// Null when the source device had no client certificate bundle.
        /// </summary>
        private MonX509Bundle clientCertificate;
        public MonX509Bundle ClientCertificate
        {
            get => this.clientCertificate;
            set
            {
                this.clientCertificate = value;
            }
        }

        private MonModbusOperationMode operationMode;
        public MonModbusOperationMode OperationMode { get => this.operationMode; set => this.operationMode = value; }

        private MonWriteHandlingType writeHandling;
        public MonWriteHandlingType WriteHandling { get => this.writeHandling; set => this.writeHandling = value; }
    }
}
