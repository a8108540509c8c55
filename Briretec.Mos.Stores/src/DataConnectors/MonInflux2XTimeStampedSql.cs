/*
 * Defines the InfluxDB 2.x timestamped query connector. It supplies its own defaults: schema name
 * "my_bucket", timestamp column "_time" and Unix-millisecond timestamps. The timestamp column and
 * time zone are marked immutable through validation attributes. Storage for both stays in the base
 * class. The connector builds a MonInflux2XTimeStampedSqlPrototype from itself and gets its
 * runtime from MonRuntimeFactory, so all Influx-specific runtime behaviour lives behind
 * IMonInflux2XTimeSeriesDataSetRuntime.
 */
#region Imports

using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using Briretec.Mos.Stores.Metadata;

#endregion

namespace Briretec.Mos.Stores.DataConnectors
{
	[DisplayName("InfluxDB 2.x Query (timestamped)")]
	[MonObjectMetadata(typeof(MonConnectorMetadata), "Influx2XProperties", "ImplRequestPropertiesOrder")]
	public class MonInflux2XTimeStampedSql : MonTimeStampedSql<IMonInflux2XTimeSeriesDataSetRuntime, IMonInflux2XChannel, MonInflux2XTimeStampedSqlPrototype, IMonConnectorAddress>, IMonInflux2XTimeStampedSql
	{

		protected override string DefaultSchemaName => "my_bucket";


		protected override string DefaultTimestampName => "_time";


		protected override MonTimestampOptions DefaultTimestampOptions => MonTimestampOptions.UnixMilliseconds;


		/// <summary>
		/// The override exists only to attach the validation attribute; get and set pass straight
		/// through to the base property.
		/// </summary>
		[MonImmutableValidation("Timestamp Column")]
		public override string TimestampName 
		{ 
			get => base.TimestampName; 
			set => base.TimestampName = value;
		}


		[MonImmutableValidation("Timestamp Time Zone")]
		public override string TimestampTimeZone
		{ 
			get => base.TimestampTimeZone; 
			set => base.TimestampTimeZone = value; 
		}


		/// <summary>
		/// The prototype snapshot is taken from this instance, with the caller's settings passed
		/// through.
		/// </summary>
		public override MonInflux2XTimeStampedSqlPrototype GetKnownPrototype(MonPrototypeSettings settings)
		{
			return new MonInflux2XTimeStampedSqlPrototype(this, settings);
		}


        protected override IMonInflux2XTimeSeriesDataSetRuntime GetRuntimeInstanceImpl()
        {
            // The factory is keyed on the runtime interface and this concrete type, and receives
            // this instance.
            return MonRuntimeFactory.CreateInstance<IMonInflux2XTimeSeriesDataSetRuntime, MonInflux2XTimeStampedSql>(this);
        }

        public override MonConnectorType ConnectorType
		{
			get
			{
				// Always reports Influx2X, whatever the instance's settings are.
				return MonConnectorType.Influx2X;
			}
		}


#region Constructor
		
		protected MonInflux2XTimeStampedSql(IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options)
		{
		}


		protected MonInflux2XTimeStampedSql(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices) : base(id, stamp, subDevices)
		{
		}

#endregion

	}

}
