/*
 * Defines an ODBC-backed timestamped SQL requester that plugs ODBC-specific defaults, prototype
 * creation and runtime creation into the generic timestamped SQL base. The base class drives the
 * behaviour, while this class supplies an empty default schema, a default timestamp column named
 * "sample_timestamp" with no timestamp options, a prototype snapshot of itself, and a runtime from
 * the runtime factory. Its prototype rebuilds it as a sub-device of an owning database channel.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using Briretec.Mos.Stores.Metadata;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// An instance of an SQL requester, using an ODBC connector channel to access a timestamped table of some DB driver.
    /// </summary>
    [DisplayName( "ODBC Query (timestamped)" )]
    [MonObjectMetadata( typeof( MonConnectorMetadata ), nameof( MonConnectorMetadata.OdbcProperties ), nameof( MonConnectorMetadata.ImplRequestPropertiesOrder ) )]
    public class MonOdbcTimeStampedSql
        : MonTimeStampedSql<IMonOdbcTimeSeriesDataSetRuntime, IMonOdbcChannel, MonOdbcTimeStampedSqlPrototype, IMonConnectorAddress>, IMonOdbcTimeStampedSql
    {
        #region ctor/cctor

        /// <summary>
        /// Creates a new instance in a context; all setup is left to the base.
        /// </summary>
        protected MonOdbcTimeStampedSql( IMonContext context, MonTextId id, MonInstanceOptions options )
            : base( context, id, options )
        { }

        /// <summary>
        /// Rebuilds an instance from an id, a stamp and existing sub-devices, all passed unchanged
        /// to the base.
        /// </summary>
        protected MonOdbcTimeStampedSql( MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices )
            : base( id, stamp, subDevices )
        { }

        #endregion

        #region abstract methods

        override protected string DefaultSchemaName
        {
            // An empty string means no schema name is applied by default.
            get { return string.Empty; }
        }

        override protected string DefaultTimestampName
        {
            // Column name assumed for the timestamp when none is configured.
            get { return "sample_timestamp"; }
        }

        override protected MonTimestampOptions DefaultTimestampOptions
        {
            get { return MonTimestampOptions.None; }
        }

        #endregion

        #region IMonKnownPrototype Members of Template

        public override MonOdbcTimeStampedSqlPrototype GetKnownPrototype ( MonPrototypeSettings settings )
        {
            // The prototype captures this instance's current state.
            return new MonOdbcTimeStampedSqlPrototype( this, settings );
        }

        #endregion

        #region IMonInstanceWithTransaction Members

        override protected IMonOdbcTimeSeriesDataSetRuntime GetRuntimeInstanceImpl()
        {
            // The factory receives this instance and decides which concrete ODBC time series
            // runtime to return.
            return MonRuntimeFactory.CreateInstance<IMonOdbcTimeSeriesDataSetRuntime, MonOdbcTimeStampedSql>( this );
        }
        #endregion // IMonInstanceWithTransaction Members

        #region IMonCommonOdbcRequester Members
        /// <summary>
        /// Matches the ConnectorType reported by MonOdbcTimeStampedSqlPrototype.
        /// </summary>
        public override MonConnectorType ConnectorType => MonConnectorType.Odbc;

        #endregion
    }

}
