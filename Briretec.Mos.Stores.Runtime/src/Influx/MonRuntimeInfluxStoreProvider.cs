namespace Briretec.Mos.Stores.Runtime.Influx
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Net.Http;
  using System.Text;
  using System.Threading;
  using System.Threading.Tasks;
  using Briretec.Common.Utils;
  using Briretec.Mos.Core.DataSources;
  using Briretec.Mos.Core.Runtime;
  using Briretec.Mos.Core.Runtime.History;
  using Briretec.Mos.Core.Stores.Runtime;
  using Briretec.Mos.Core.TimeSeries.Runtime;
  using Briretec.Mos.Core.Utils;
  using Briretec.Mos.Stores.Influx;
  using Briretec.Mos.Stores.Influx.Addresses;
  using Briretec.Mos.Stores.Influx.Runtime;
  using Briretec.Mos.Stores.Runtime.Common;
  using Briretec.Mos.Stores.Runtime.Influx.Driver;
  using Briretec.Mos.Stores.Runtime.Influx.Driver.LP;
  using Briretec.Mos.Stores.Runtime.Influx.Driver.QL;
  using Briretec.Mos.Stores.Runtime.Influx.History;

  /// <summary>
  /// Runtime of an InfluxDB 1.x store: each time series is one tag set of the measurement, its
  /// samples are written as line protocol (field v the value, field s the status) and read back
  /// with InfluxQL.
  /// </summary>
  public sealed class MonRuntimeInfluxStoreProvider :
    MonRuntimeTagsetStore<MonInfluxStoreProvider, MonInfluxStoreProviderPrototype, MonInfluxStoreDispatcher, IMonInfluxStoreAddressPrototype, MonInfluxStoreDispatcherMetadata>,
    IMonRuntimeInfluxStoreProvider
  {
    private readonly MonRuntimeSimpleDesignProperty _measurement;
    private readonly MonRuntimeSimpleDesignProperty _retentionPolicy;
    private readonly MonRuntimeSimpleDesignProperty _addDataSourceStatusTag;

    private bool _savedCreateRetentionPolicy;
    private string _savedRetentionPolicy;
    private string _savedMeasurement;
    private bool _savedAddDataSourceStatusTag;

    public MonRuntimeInfluxStoreProvider(MonInfluxStoreProvider creator)
      : base(creator)
    {
      _measurement = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => x.Measurement));
      _retentionPolicy = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => x.RetentionPolicy));
      _addDataSourceStatusTag = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => x.AddDataSourceStatusTag));
    }

    protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
    {
      base.FillProperties(properties);
      properties.Add(_measurement);
      properties.Add(_retentionPolicy);
      properties.Add(_addDataSourceStatusTag);
    }

    protected override void UpdateSnapshotCore(MonInfluxStoreProvider creator, MonInfluxStoreProviderPrototype prevPrototype, MonInfluxStoreProviderPrototype curPrototype)
    {
      base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);
      _measurement.UpdateValue(curPrototype.Measurement);
      _retentionPolicy.UpdateValue(curPrototype.RetentionPolicy);
      _addDataSourceStatusTag.UpdateValue(curPrototype.AddDataSourceStatusTag);
    }

    protected override void ValidateStoreProviderCore(MonImmutableTrue signal, MonInfluxStoreProviderPrototype prototype)
    {
      base.ValidateStoreProviderCore(signal, prototype);

      // The tag sets of the series depend on these settings, so a change prepares the series again.
      if (_savedCreateRetentionPolicy != prototype.CreateRetentionPolicy ||
          _savedRetentionPolicy != prototype.RetentionPolicy ||
          _savedMeasurement != prototype.Measurement ||
          _savedAddDataSourceStatusTag != prototype.AddDataSourceStatusTag)
      {
        signal.TurnOn();
        _savedCreateRetentionPolicy = prototype.CreateRetentionPolicy;
        _savedRetentionPolicy = prototype.RetentionPolicy;
        _savedMeasurement = prototype.Measurement;
        _savedAddDataSourceStatusTag = prototype.AddDataSourceStatusTag;
      }
    }

    protected override MonInfluxStoreDispatcher CreateDispatcherCore(MonRuntimeTimeSeries timeSeries, IMonInfluxStoreAddressPrototype storeAddress)
    {
      return new MonInfluxStoreDispatcher(this, timeSeries, storeAddress);
    }

    protected override async Task<MonPrepareResult> PrepareStoreCoreAsync(CancellationToken cancellationToken, MonInfluxStoreProviderPrototype prototype, MonInfluxStoreDispatcher[] newDispatchers, int blockIndex)
    {
      // The database and the retention policy are made once per preparation, on the first block.
      if (blockIndex == 0)
      {
        using (var driver = CreateDriver(prototype))
        {
          var database = new MonInfluxQlIdentifier(prototype.Database);
          if (prototype.AutoDatabaseCreation)
          {
            await driver.ExecuteQueryAsync(cancellationToken, new StringBuilder("CREATE DATABASE " + database.EscapedIdentifier)).ConfigureAwait(false);
          }

          if (prototype.CreateRetentionPolicy)
          {
            var sql = new StringBuilder();
            sql.Append("CREATE RETENTION POLICY ").Append(new MonInfluxQlIdentifier(prototype.RetentionPolicy).EscapedIdentifier)
               .Append(" ON ").Append(database.EscapedIdentifier)
               .Append(" DURATION ").Append(FormatDuration(prototype.Duration, prototype.DurationUnit))
               .Append(" REPLICATION ").Append(Math.Max(1, prototype.ReplicationFactor));

            if (prototype.ShardDuration > 0)
            {
              sql.Append(" SHARD DURATION ").Append(FormatDuration(prototype.ShardDuration, prototype.ShardDurationUnit));
            }

            try
            {
              await driver.ExecuteQueryAsync(cancellationToken, sql).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.Message.Contains("already exists"))
            {
              // A policy of that name with other settings stays as it is.
            }
          }
        }
      }

      // Each series is identified by its tag set, which is its key in this store.
      var keys = newDispatchers
        .Select(x => new MonInfluxStoreDispatcherMetadata(x.FrozenAddress.ToLineProtocolTags(Context, prototype, Stamp,
          x.FrozenSeriesPath, x.TimeSeries.Stamp, x.FrozenComment, ServerUidBase64)))
        .ToList();

      return new MonPrepareResult(keys, false);
    }

    protected override async Task WriteDataCoreAsync(CancellationToken cancellationToken, MonInfluxStoreProviderPrototype prototype, Tuple<MonInfluxStoreDispatcher, MonSingleValueDataPoint[]>[] data, int blockIndex)
    {
      var elements = new List<MonLineProtocolMessageElement>(data.Length);

      foreach (var (dispatcher, points) in data)
      {
        IList<IEnumerable<MonInfluxLpTag>> variableTags = null;
        if (prototype.AddDataSourceStatusTag)
        {
          variableTags = points
            .Select(x => (IEnumerable<MonInfluxLpTag>) new MonInfluxLpTag[] { new MonInfluxDataSourceStatusTag(GetStatusCategory(x.Status)) })
            .ToList();
        }

        var samples = points
          .Select(x => (MonInfluxLpPoint) new MonInfluxLpSample(x.UtcTime, x.Value, (int) x.Status))
          .ToList();

        elements.Add(new MonLineProtocolMessageElement(dispatcher.MetaInfo.Tags, variableTags, samples));
      }

      if (elements.Count == 0) return;

      using (var driver = CreateDriver(prototype))
      {
        await driver.WritePointsAsync(cancellationToken, prototype.Database, prototype.Measurement, prototype.RetentionPolicy,
          new MonLineProtocolMessage(prototype.Measurement, elements)).ConfigureAwait(false);
      }
    }

    protected override IMonHistoryReaderBase GetHistoryReader()
    {
      GetKnownState(MonRuntimeStateType.Compiled, out MonInfluxStoreProviderPrototype prototype);
      return new MonInfluxStoreHistoryReader(this, prototype, CreateDriver(prototype), ServerUidBase64);
    }

    /// <summary>
    /// A driver for the settings of the prototype.
    /// </summary>
    private MonInfluxDbDriver CreateDriver(MonInfluxStoreProviderPrototype prototype)
    {
      return new MonInfluxDbDriver(prototype.Host, prototype.Port, prototype.UseSsl, prototype.UseCredentials, prototype.Username,
        prototype.Password, prototype.RequestTimeout, ServerCertificateValidationCallback, UserAgentHeader);
    }

    /// <summary>
    /// The category of a status for the data source status tag.
    /// </summary>
    private static MonRuntimeValueStatusCategory GetStatusCategory(MonValueStatus status)
    {
      MonRuntimeValueStatus runtimeStatus = status;
      if (runtimeStatus.IsGood()) return MonRuntimeValueStatusCategory.Good;
      return runtimeStatus.IsUncertain() ? MonRuntimeValueStatusCategory.Uncertain : MonRuntimeValueStatusCategory.Bad;
    }

    /// <summary>
    /// An InfluxQL duration; 0 is infinite.
    /// </summary>
    private static string FormatDuration(int duration, MonInfluxRPDurationUnit unit)
    {
      if (duration <= 0) return "INF";
      return duration.ToString(System.Globalization.CultureInfo.InvariantCulture) + GetUnitLiteral(unit);
    }

    private static string GetUnitLiteral(MonInfluxRPDurationUnit unit)
    {
      switch (unit)
      {
        case MonInfluxRPDurationUnit.Hour:
          return "h";
        case MonInfluxRPDurationUnit.Day:
          return "d";
        default:
          throw new ArgumentOutOfRangeException(nameof(unit), unit, null);
      }
    }
  }
}
