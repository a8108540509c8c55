/*
 * Adds three SSL settings to a secure device: whether SSL is on, a custom CA certificate bundle,
 * and a verification mode. Each public property carries permission, caller-access and display
 * attributes. It reads and writes a private auto-property. That backing property's aspect settings
 * name the public property it serves. No other logic runs between them.
 */
using System.ComponentModel;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Infrastructure;

using Briretec.Mos.Core.Security;
using Briretec.Mos.Stores.Metadata;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;

using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Metadata;

namespace Briretec.Mos.Stores.Common
{
	[MonObjectMetadataAttribute(typeof(MonDataStoreMetadata), "SslDeviceProperties")]
	public abstract class MonSslDevice<TPrototype, TAddress> : MonSecureDevice<TPrototype, TAddress>, IMonSslDevice
		where TPrototype : IMonSslDevicePrototype, IMonSecureDevicePrototype, IMonCapacityDevicePrototype
		where TAddress : IMonDataAddressBase
	{
		#region [ Constructors & Initialization ]
		/// <summary>
		/// Both constructors pass their arguments to the base unchanged and set no SSL state here.
		/// </summary>
		protected MonSslDevice(IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options)
		{ }

		/// <summary>
		/// This overload builds the device from an id, a stamp and sub-devices instead of a context
		/// and options.
		/// </summary>
		protected MonSslDevice(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices) : base(id, stamp, subDevices)
		{ }
		#endregion

		#region [ IMonSslDevice ]
		public const bool DefaultUseSsl = false;

		/// <summary>
		/// The setter stores the value directly with no validation, and the permission attribute
		/// ties changing it to UpdateDevice.
		/// </summary>
		[MonCallerAccess(IsAllowed = true)]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[DisplayName("Use SSL")]
		[Category("Security")]
		[MonSubCategory("SSL")]
		public bool UseSsl
		{
			get => _useSsl;
			set => _useSsl = value;
		}

		[MonCallerAccess(IsAllowed = true)]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[DisplayName("Custom CA Certificate")]
		[Category("Security")]
		[MonSubCategory("SSL")]
		public MonX509Bundle CustomCaCertificate
		{
			get => _serverCertificate;
			set => _serverCertificate = value;
		}

		public const MonSslVerificationMode DefaultSslVerificationMode = MonSslVerificationMode.AcceptAny;

		[MonCallerAccess(IsAllowed = true)]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[DisplayName("SSL Verification Mode")]
		[Category("Security")]
		[MonSubCategory("SSL")]
		public MonSslVerificationMode SslVerificationMode
		{
			get => _sslVerificationMode;
			set => _sslVerificationMode = value;
		}

		/// <summary>
		/// RelatedProperties names the public property that this private backing property serves.
		/// </summary>
		[MonAspectSettings(RelatedProperties = new[] { nameof(UseSsl) })]
		private bool _useSsl
		{
			get;
			set;
		}

		[MonAspectSettings(RelatedProperties = new[] { nameof(CustomCaCertificate) })]
		private MonX509Bundle _serverCertificate
		{
			get;
			set;
		}

		[MonAspectSettings(RelatedProperties = new[] { nameof(SslVerificationMode) })]
		private MonSslVerificationMode _sslVerificationMode
		{
			get;
			set;
		}
		#endregion
	}
}
