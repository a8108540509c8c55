/*
 * Declares an Oracle path-address prototype that has no child prototypes, and the MySQL store
 * provider. The provider fixes its connection and batching defaults through overrides backed by
 * constants. It parses address strings with a new MonMySqlStoreAddressParser and accepts a list of
 * address types only when every type is a MySQL address. It returns a path address prototype as
 * the default address. Its per-request limits re-expose the base properties only to attach
 * permission and validation attributes, and its runtime instance comes from MonRuntimeFactory.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Common.Addresses;
using Briretec.Mos.Stores.Common.Validation;
using Briretec.Mos.Stores.Metadata;
using Briretec.Mos.Stores.MySql;
using Briretec.Mos.Stores.MySql.TsAddresses;
using Briretec.Mos.Stores.StandardSql;
using Newtonsoft.Json;
using PostSharp.Aspects;
using PostSharp.Aspects.Configuration;
using PostSharp.Extensibility;


namespace Briretec.Mos.Stores.Oracle.TsAddresses
{
  public sealed partial class MonOracleStorePathAddressPrototype
    : MonTimeSeriesDbStorePathAddressPrototype<MonOracleStorePathAddress>,
      IMonOracleAddressPrototype
  {
    /// <summary>
    /// Passes an empty child-prototype array, so this prototype starts with no children.
    /// </summary>
    public MonOracleStorePathAddressPrototype(
      MonPrototypeSettings settings
      )
      : base(
        new IMonObjectPrototype [ ] {},
        settings
      )
    {
    }
  }
}


namespace Briretec.Mos.Stores.MySql
{
  [DisplayName( "MySQL Server" )]
  [MonObjectMetadata(
    typeof (MonDataStoreMetadata),
    "MySqlStoreProviderProperties",
    "MySqlStoreProviderPropertiesOrder"
  )]
  public sealed class MonMySqlStoreProvider
    :
      MonStandardSqlStoreProvider
      <
        IMonRuntimeMySqlStoreProvider,
        MonMySqlStoreProviderPrototype
      >,
      IMonMySqlStoreProvider
  {
    /// <summary>
    /// These batching defaults for series and samples fetched per request are returned by the
    /// DefaultSeriesPerRequest and DefaultSamplesPerRequest overrides below.
    /// </summary>
    public const int DEFAULT_SAMPLES_PER_REQUEST = 100;
    public const int DEFAULT_SERIES_PER_REQUEST = 100;

    /// <summary>
    /// These connection defaults are surfaced through DefaultUsername, DefaultPort and
    /// DefaultSchema; 3306 is MySQL's standard port.
    /// </summary>
    public const string DEFAULT_USERNAME = "root";
    public const int    DEFAULT_PORT     = 3306;
    public const string DEFAULT_SCHEMA   = "schema";

    /// <summary>
    /// This upper limit is passed to the validation attributes on both per-request properties.
    /// </summary>
    public const int MAX_SAMPLES = 10000;


    #region Methods

    public override MonMySqlStoreProviderPrototype GetKnownPrototype(
      MonPrototypeSettings settings
      )
    {
      return new MonMySqlStoreProviderPrototype(
        this,
        settings
      );
    }


    public override IMonStoreAddressPrototype ParseAddress(
      MonTimeSeries timeSeries,
      string str,
      MonPrototypeSettings settings
      )
    {
      // A new parser is created per call, so concurrent parses never share a parser instance.
      var parser = new MonMySqlStoreAddressParser();

      return parser.ThrowOrParse( timeSeries, str, settings );
    }


    /// <summary>
    /// Returns true only if each type is assignable to IMonMySqlStoreAddress, so
    /// MonMySqlStoreCustomAddress passes. An empty array yields true, because All is vacuously
    /// true, and a null array makes LINQ throw ArgumentNullException.
    /// </summary>
    public override bool IsSupportedAddressTypes( Type [ ] addressTypes )
    {
      return addressTypes.All
        (
          x => typeof (IMonMySqlStoreAddress).IsAssignableFrom( x )
        );
    }


    /// <summary>
    /// Ignores the time series and returns a new path address prototype built from the settings.
    /// </summary>
    public override IMonStoreAddressPrototype GetDefaultStoreAddress(
      MonTimeSeries timeSeries,
      MonPrototypeSettings settings
      )
    {
      return new MonMySqlStorePathAddressPrototype(
        settings
      );
    }

    #endregion

    public override bool SupportedHistoryRead => true;
    protected override int DefaultSamplesPerRequest => DEFAULT_SAMPLES_PER_REQUEST;
    protected override int DefaultSeriesPerRequest => DEFAULT_SERIES_PER_REQUEST;
    protected override string DefaultUsername => DEFAULT_USERNAME;
    protected override int DefaultPort => DEFAULT_PORT;
    protected override string DefaultSchema => DEFAULT_SCHEMA;


    /// <summary>
    /// Overridden only to attach attributes: callers need the UpdateStore permission, and the
    /// validators receive 1 and MAX_SAMPLES (10000) as their limits. The value itself is stored by
    /// the base class.
    /// </summary>
    [MonCallerAccess( IsAllowed = true )]
    [MonPermission( MonStorePermissions.UpdateStore )]
    [DisplayName( "Series per Request" )]
    [MonIntGreaterThanValidation( FieldName = "Series per Request", Second = 1L )]
    [
      MonStandardSqlMaxSamplesValidation( MAX_SAMPLES, FieldName = "SeriesPerRequest" )
    ]
    public sealed override int SeriesPerRequest
    {
      get
      {
        return base.SeriesPerRequest;
      }
      set
      {
        base.SeriesPerRequest = value;
      }
    }


    /// <summary>
    /// Follows the same pattern as SeriesPerRequest, with its own field name passed to the
    /// validators.
    /// </summary>
    [MonCallerAccess( IsAllowed = true )]
    [MonPermission( MonStorePermissions.UpdateStore )]
    [DisplayName( "Samples per Request" )]
    [MonIntGreaterThanValidation( FieldName = "Samples per Request", Second = 1L )]
    [
      MonStandardSqlMaxSamplesValidation( MAX_SAMPLES, FieldName = "SamplesPerRequest" )
    ]
    public sealed override int SamplesPerRequest
    {
      get
      {
        return base.SamplesPerRequest;
      }
      set
      {
        base.SamplesPerRequest = value;
      }
    }


    /// <summary>
    /// Builds the runtime counterpart through MonRuntimeFactory, keyed by the runtime interface and
    /// this provider type.
    /// </summary>
    protected override IMonRuntimeMySqlStoreProvider GetRuntimeInstanceImpl()
    {
      return MonRuntimeFactory
        .CreateInstance<IMonRuntimeMySqlStoreProvider, MonMySqlStoreProvider>( this );
    }


    protected MonMySqlStoreProvider(
      IMonContext context,
      MonTextId id,
      MonInstanceOptions options
      )
      : base(
        context,
        id,
        options
      )
    {
    }


    protected MonMySqlStoreProvider(
      MonTextId id,
      MonObjectStamp stamp
      )
      : base(
        id,
        stamp
      )
    {
    }
  }
}
