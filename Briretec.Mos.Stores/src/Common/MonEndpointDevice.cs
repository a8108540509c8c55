using System.Net.Http;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Network;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Metadata;
namespace Briretec.Mos.Stores.Common
{
    [MonObjectMetadata(typeof (MonDataStoreMetadata), "EndpointDeviceProperties", null)]
    public abstract class MonEndpointDevice<TPrototype, TAddress> : MonSslDevice<TPrototype, TAddress>, IMonEndpointDevice where TPrototype : IMonEndpointDevicePrototype, IMonSslDevicePrototype, IMonSecureDevicePrototype, Briretec.Mos.Core.Devices.IMonCapacityDevicePrototype where TAddress : IMonDataAddressBase
    {
        public const string DefaultHost = "127.0.0.1";
        public const string HostDisplayName = "Host";
        public const string PortDisplayName = "Port";

        [MonAspectSettings(RelatedProperties = new string[] {nameof (Host)})]
        private string _host = DefaultHost;

        [MonAspectSettings(RelatedProperties = new[] {nameof (Port)})]
        private int _port;

        protected MonEndpointDevice(Briretec.Mos.Core.IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options)
        {
            // DefaultPort is virtual dispatch during construction, so the subclass override runs
            // before the subclass's own constructor body and must not depend on fields that body
            // sets.
            Port = this.DefaultPort;
        }

        protected MonEndpointDevice(MonTextId id, MonObjectStamp stamp, Briretec.Mos.Core.Devices.SubDevice.IMonSubDevice[] subDevices) : base(id, stamp, subDevices)
        {
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonHostValidation(FieldName = nameof (Host))]
		[MonCallerAccess(IsAllowed = true)]
        [System.ComponentModel.DisplayName(HostDisplayName)]
        [MonSubCategory("Main")]
        [System.ComponentModel.Category("General")]
        public string Host
        {
            get { return _host; }
			set { _host = value; }
        }

        [MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonIntGreaterThanValidation(FieldName = nameof (Port), Second=0)]
		[MonIntLessThanValidation(FieldName = nameof (Port), Second=65535)]
		[MonCallerAccess(IsAllowed = true)]
        [System.ComponentModel.DisplayName(PortDisplayName)]
        [MonSubCategory("Main")]
        [System.ComponentModel.Category("General")]
        public int Port
        {
            get { return _port; }
			set { _port = value; }
        }

        /// <summary>
        /// Read once by the context-based constructor to seed Port; changing it later does not
        /// alter existing instances.
        /// </summary>
        protected abstract int DefaultPort { get; }
    }
}
