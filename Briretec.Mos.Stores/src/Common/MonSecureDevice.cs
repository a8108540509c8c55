/*
 * Adds a credentials block (a flag, a user name and a password) to a generic capacity device, on
 * top of its sub-device collection and address type. Each property simply wraps a private field.
 * Permission, validation, display grouping and serialization behaviour come entirely from
 * attributes read by the surrounding framework, not from code in the accessors.
 */
using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Metadata;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Common
{
	[MonObjectMetadata(
		typeof(MonDataStoreMetadata),
		"SecureDeviceProperties" )]
	public abstract class MonSecureDevice<TPrototype, TAddress> : MonCapacityDevice<IMonDeviceGroup, IMonRuntimeDeviceBase, TPrototype,
			MonSubDeviceCollection<IMonDeviceBase, IMonSubDevice>, IMonSubDevice, TAddress>,
		IMonSecureDevice,
		IMonCommonSecureDevice
		where TPrototype : IMonSecureDevicePrototype, IMonCapacityDevicePrototype
		where TAddress : IMonDataAddressBase
	{
		/// <summary>
		/// Fields start at these defaults in both constructors, so a new device has credentials off
		/// and the user name "user".
		/// </summary>
		public const bool DEFAULT_USE_CREDENTIALS = false;
		[MonAspectSettings( RelatedProperties = new[] { nameof( UseCredentials ) } )]
		private bool _useCredentials;
		public const string DEFAULT_USERNAME = "user";
		[MonAspectSettings( RelatedProperties = new[] { nameof( Username ) } )]
		private string _username = DEFAULT_USERNAME;
		public const string DEFAULT_PASSWORD = "";
		[MonAspectSettings( RelatedProperties = new[] { nameof( Password ) } )]
		private string _password = DEFAULT_PASSWORD;

		// ReSharper disable once UnusedMember.Global
		protected MonSecureDevice( IMonContext context, MonTextId id, MonInstanceOptions options ) : base( context, id, options ) { }

		/// <summary>
		/// Hands id, stamp and sub-devices to the base unchanged, so the credential fields still
		/// take their initializer values here.
		/// </summary>
		protected MonSecureDevice( MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices ) : base( id, stamp, subDevices ) { }

		public const string UserNameDisplayName = "Username";
		/// <summary>
		/// The setter stores any string as given; the blank check and the leading or trailing space
		/// check exist only as attributes.
		/// </summary>
		[MonCallerAccess( IsAllowed = true )]
		[MonPermission( MonDevicePermissions.UpdateDevice )]
		[DisplayName( UserNameDisplayName )]
		[MonNotBeginOrEndWithSpaceValidation( FieldName = UserNameDisplayName )]
		[MonBlankValidation( FieldName = UserNameDisplayName )]
		[Category( "Security" )]
		[MonSubCategory( "Credentials" )]
		public string Username { get => _username; set => _username = value; }

		/// <summary>
		/// Nothing here ties this flag to Username or Password, so both keep their values when it
		/// is false.
		/// </summary>
		[MonCallerAccess( IsAllowed = true )]
		[MonPermission( MonDevicePermissions.UpdateDevice )]
		[DisplayName( "Use Credentials" )]
		[Category( "Security" )]
		[MonSubCategory( "Credentials" )]
		public bool UseCredentials { get => _useCredentials; set => _useCredentials = value; }

		/// <summary>
		/// Left out of transaction records and of client-bound JSON; any other JSON of this value
		/// passes through the XOR converter named below.
		/// </summary>
		[MonCallerAccess( IsAllowed = true )]
		[MonPermission( MonDevicePermissions.UpdateDevice )]
		[DisplayName( nameof( Password ) )]
		[MonTransactionSettings( Hide = true )]
		[MonJsonMemberSettings( IgnoreSerializationForClient = true )]
		[JsonConverter( typeof( MonXorEncryptJsonConverter ) )]
		[Category( "Security" )]
		[MonSubCategory( "Credentials" )]
		public string Password { get => _password; set => _password = value; }
	}
}
