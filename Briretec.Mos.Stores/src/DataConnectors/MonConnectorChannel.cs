/*
 * Abstract generic base for database connector channels, built on the endpoint device base and
 * exposed as an IMonDatabaseChannel. It holds three editable settings (database name, connection
 * string and connection timeout), each in a private field paired with its property through an
 * aspect-settings attribute. It also fixes the channel defaults inherited from the base: 250 items
 * per read and per write, a 20000 ms request timeout, fast write mode, and no linking. The allowed
 * child device types come from a capabilities lookup keyed by the ConnectorType that each subclass
 * supplies.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Devices.Validation;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Metadata;

namespace Briretec.Mos.Stores.DataConnectors
{
	/// <summary>
	/// Base class for database connector channels.
	/// </summary>
	[MonObjectMetadata(typeof(MonConnectorMetadata), "DbChannelProperties")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "PostSharp performs the null check automatically.")]
	public abstract class MonConnectorChannel<TPrototype, TAddress> :
		MonEndpointDevice<TPrototype, TAddress>, IMonDatabaseChannel
		where TPrototype : IMonDatabaseChannelPrototype		
		where TAddress : IMonDataAddressBase
	{
		/// <summary>
		/// These display names are passed both to DisplayName and to the validation attribute's
		/// FieldName, so one edit changes the label and the field name used in validation.
		/// </summary>
		public const string DatabaseDisplayName = "Database";

		public const string ConnectionStringDisplayName = "Connection String";

		public const string ConnectionTimeoutDisplayName = "Connection Timeout (ms)";

		#region Fields

		[MonAspectSettings(RelatedProperties = new[] { nameof(Database) })]
		private string _database = "db-data";

		[MonAspectSettings(RelatedProperties = new[] { nameof(ConnectionString) })]
		private string _connectionString;

		[MonAspectSettings(RelatedProperties = new[] { nameof(ConnectionTimeout) })]
		private int _connectionTimeout = 15000;

		#endregion

		#region Constructors

		/// <summary>
		/// Both constructors only forward to the matching base constructor and add no state of
		/// their own.
		/// </summary>
		protected MonConnectorChannel(IMonContext context, MonTextId id, MonInstanceOptions options)
			: base(context, id, options)
		{
			// Nothing to do
		}

		protected MonConnectorChannel(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices)
			: base(id, stamp, subDevices)
		{
			// Nothing to do
		}

		#endregion

		#region Base class overrides

		/// <summary>
		/// Gets a value indicating whether the database channel can be used in a tag's DeviceTags collection
		/// </summary>
		public override bool CanBeLinked => false;

		/// <summary>
		/// Sealed, so derived connectors cannot change the 250-item batch size for reads or writes.
		/// </summary>
		protected sealed override int DefaultItemsPerRead => 250;

		protected sealed override int DefaultItemsPerWrite => 250;

		protected override int DefaultRequestTimeout => 20000;

		/// <summary>
		/// The lookup runs on every read of this property, using the ConnectorType value of the
		/// derived class.
		/// </summary>
		public override Type[] SubDeviceTypes => MonConnectorCapabilities.Find(ConnectorType).ChildDeviceTypes;
		protected override MonWriteMode DefaultWriteMode => MonWriteMode.Fast;

		#endregion

		#region Properties

		[MonIgnoreMetadata]
		public abstract MonConnectorType ConnectorType { get; }

		/// <summary>
		/// Database is the only one of the three settings with a blank check. ConnectionString has
		/// no validation attribute at all.
		/// </summary>
		[MonCallerAccess(IsAllowed = true)]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[DisplayName(DatabaseDisplayName)]
		[MonBlankValidation(FieldName = DatabaseDisplayName)]
		[Category("General"), MonSubCategory("Main")]
		public string Database
		{
			get { return _database; }
			// The setter only assigns the value. Any checking comes from the attributes above.
			set { _database = value; }
		}

		[MonCallerAccess(IsAllowed = true)]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[DisplayName(ConnectionStringDisplayName)]
		[Category("General"), MonSubCategory("Main")]
		public string ConnectionString
		{
			get { return _connectionString; }
			set { _connectionString = value; }
		}

		[MonCallerAccess(IsAllowed = true)]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[DisplayName(ConnectionTimeoutDisplayName)]
		[MonIntGreaterThanValidation(FieldName = ConnectionTimeoutDisplayName, Second = 10)]
		[Category("General"), MonSubCategory("Timing")]
		public int ConnectionTimeout
		{
			get { return _connectionTimeout; }
			// The value is stored as given, with no unit conversion.
			set { _connectionTimeout = value; }
		}
		#endregion
	}
}
