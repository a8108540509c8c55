/*
 * Captures a database channel's database name, connection string and timeout on top of the
 * endpoint and SSL fields, and restores them in Fill after those inherited fields. Each concrete
 * channel type names its connector through ConnectorType.
 */
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.DataConnectors
{
	public abstract class MonDatabaseChannelPrototype<TOrigin> :
		MonEndpointDevicePrototype<TOrigin>,
		IMonDatabaseChannelPrototype
		where TOrigin : IMonDatabaseChannel
	{
		#region COPY CONSTRUCTORS

		protected MonDatabaseChannelPrototype(TOrigin original, MonPrototypeSettings settings)
			:base(original, settings)
		{
			Database = original.Database;
			ConnectionString = original.ConnectionString;
			ConnectionTimeout = original.ConnectionTimeout;
		}

		protected MonDatabaseChannelPrototype(
			MonTextId originalId,
			IMonObjectPrototype[] childPrototypes,
			MonPrototypeSettings settings)
			: base(originalId, childPrototypes, settings)
		{ }
		
		#endregion COPY CONSTRUCTORS


		#region OBJECT MODEL
		protected override void Fill(TOrigin newObject)
		{
			// Ancestors fill first, so the SSL settings, Host and Port are already set before the
			// database fields.
			base.Fill(newObject);
			
			newObject.Database = Database;
			newObject.ConnectionString = ConnectionString;
			newObject.ConnectionTimeout = ConnectionTimeout;
		}
		#endregion OBJECT MODEL
		

		#region PROPERTIES

		public string Database { get; set; }

		public string ConnectionString { get; set; }

		public int ConnectionTimeout { get; set; }


		/// <summary>
		/// This property is read-only and each subclass supplies its value, so neither the
		/// constructors nor Fill copy it.
		/// </summary>
		[MonIgnoreMetadata]
		public abstract MonConnectorType ConnectorType { get; }

		#endregion PROPERTIES
	}
}
