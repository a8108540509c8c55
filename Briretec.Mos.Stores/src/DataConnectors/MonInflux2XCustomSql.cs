/*
 * Defines a connector object for custom queries against InfluxDB 2.x by specializing the generic
 * custom SQL requester with Influx-specific defaults. The base class carries the behavior. This
 * class supplies the default timestamp column and format, the default bucket, the connector type,
 * and factories for its runtime and prototype. The timestamp name and time zone are re-exposed
 * unchanged so that they can carry an immutability validation.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using Briretec.Mos.Stores.Metadata;
using System.ComponentModel;

namespace Briretec.Mos.Stores.DataConnectors
{
    [MonObjectMetadata(typeof(MonConnectorMetadata), "Influx2XProperties", "ImplRequestPropertiesOrder")]
    [DisplayName("InfluxDB 2.x Query (custom)")]
    public class MonInflux2XCustomSql :
        MonCustomSqlRequester<IMonInflux2XCustomSqlRuntime, IMonInflux2XChannel, MonInflux2XCustomSqlPrototype, IMonConnectorAddress>,
        IMonInflux2XCustomSql
    {
        #region Constructors
        /// <summary>
        /// The class adds no state of its own, so both constructors only forward their arguments to
        /// the base.
        /// </summary>
        protected MonInflux2XCustomSql( // Copy constructor
            IMonContext context, MonTextId id, MonInstanceOptions options) :
            base(context, id, options)
        {
        }

        protected MonInflux2XCustomSql( // RawNode constructor
            MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices) :
            base(id, stamp, subDevices)
        {
        }
        #endregion

        #region Private Properties (Dynamic)
        /// <summary>
        /// InfluxDB 2.x query results carry each record's timestamp in the _time column.
        /// </summary>
        protected override string DefaultTimestampName => "_time";
        protected override MonTimestampOptions DefaultTimestampOptions => MonTimestampOptions.UnixMilliseconds;
        #endregion

        #region Abstract members (MonTimeSeriesBase)
        /// <summary>
        /// The factory builds the runtime keyed on this type and receives this instance.
        /// </summary>
        protected override IMonInflux2XCustomSqlRuntime GetRuntimeInstanceImpl() =>
            MonRuntimeFactory.CreateInstance<IMonInflux2XCustomSqlRuntime, MonInflux2XCustomSql>(this);
        #endregion

        #region Trash
        public override MonInflux2XCustomSqlPrototype GetKnownPrototype(MonPrototypeSettings settings) =>
            new MonInflux2XCustomSqlPrototype(this, settings);

        public override MonConnectorType ConnectorType => MonConnectorType.Influx2X;

        /// <summary>
        /// InfluxDB 2.x stores data in buckets, so the schema default is a bucket name.
        /// </summary>
        protected override string DefaultSchemaName => "my_bucket";

        /// <summary>
        /// The property forwards to the base unchanged, which lets the attribute apply the
        /// immutability validation to the timestamp column.
        /// </summary>
        [MonImmutableValidation("Timestamp Column")]
        public override string TimestampName
        {
            get
            {
                return base.TimestampName;
            }
            set
            {
                base.TimestampName = value;
            }
        }

        /// <summary>
        /// This property also forwards to the base unchanged, so its attribute applies the same
        /// immutability validation to the time zone.
        /// </summary>
        [MonImmutableValidation("Timestamp Time Zone")]
        public override string TimestampTimeZone
        {
            get
            {
                return base.TimestampTimeZone;
            }
            set
            {
                base.TimestampTimeZone = value;
            }
        }
        #endregion
    }
}
