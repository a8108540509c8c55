/*
 * Maps a MongoDB or Cosmos DB store provider onto its runtime form and writes time-series samples
 * into it. The constructor and FillProperties expose eleven creator settings as runtime
 * properties, and UpdateSnapshotCore refreshes them from each new prototype. PrepareStoreCoreAsync
 * runs before writes: it upserts one metadata document per new dispatcher into "tsmeta" and, on
 * block 0, creates indexes on "tsdata". WriteDataCoreAsync then upserts each series' samples into
 * the "tsdata" document for their period. Every database call builds a fresh MongoClient from
 * GetFrozenConnectionSettings, which combines the current known state with the host, port and
 * database kept by the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;
using MongoDB.Driver;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Mongo;
using Briretec.Mos.Stores.Mongo.Addresses;
using Briretec.Mos.Stores.Mongo.Runtime;
using Briretec.Mos.Stores.Runtime.Common;
using Briretec.Mos.Stores.Runtime.Mongo.Data;

namespace Briretec.Mos.Stores.Runtime.Mongo {
  public sealed class MonRuntimeMongoStoreProvider : MonRuntimeDatabaseStore<MonMongoStoreProvider, MonMongoStoreProviderPrototype, MonMongoStoreDispatcher, IMonMongoStoreAddressPrototype, MonMongoDispatcherMetadata>, IMonRuntimeMongoStoreProvider {
    /// <summary>
    /// Settings recorded at the last validation. ValidateStoreProviderCore compares each new
    /// prototype with them to detect a change. They start at their type defaults, so the first
    /// validation signals whenever any of the five differs from those defaults.
    /// </summary>
    private MonNoSqlType _savedNoSqlType;
    private string _savedReplicaSet;
    private bool _savedCreateDataIndexes;
    private bool _savedCreateMetadataIndexes;
    private bool _savedCreateMetadata;

    /// <summary>
    /// Name of the collection that receives one metadata document per time series.
    /// </summary>
    public const string TIME_SERIES_META_DATA_COLLECTION = "tsmeta";
    public const int DIFFERENT_INDEX_OPTIONS_ERROR = 85;

    /// <summary>
    /// Runtime projections of creator properties. The constructor creates them, FillProperties
    /// publishes them and UpdateSnapshotCore keeps their values current.
    /// </summary>
    private readonly MonRuntimeSimpleDesignProperty _connectionTimeout;
    private readonly MonRuntimeSimpleDesignProperty _authDatabase;
    private readonly MonRuntimeSimpleDesignProperty _createDataIndexes;
    private readonly MonRuntimeSimpleDesignProperty _createMetadataIndexes;
    private readonly MonRuntimeSimpleDesignProperty _documentTtl;
    private readonly MonRuntimeSimpleDesignProperty _maxConnectionIdleTime;
    private readonly MonRuntimeSimpleDesignProperty _maxSamplesPerDocument;
    private readonly MonRuntimeSimpleDesignProperty _noSqlType;
    private readonly MonRuntimeSimpleDesignProperty _replicaSet;
    private readonly MonRuntimeSimpleDesignProperty _serverSelectionTimeout;
    private readonly MonRuntimeSimpleDesignProperty _createMetadata;

    /// <summary>
    /// Name of the collection holding the per-period sample documents that WriteGenericData writes
    /// and PrepareGenericTimeSeriesCollection indexes.
    /// </summary>
    public const string TIME_SERIES_DATA_COLLECTION = "tsdata";
    public const string COLLECTION_MODIFY_COMMAND = "collMod";
    public const string INDEX_KEYWORD = "index";
    public const string KEY_PATTERN_KEYWORD = "keyPattern";
    public const string BACKGROUND_KEYWORD = "background";
    public const string EXPIRE_AFTER_SECONDS_KEYWORD = "expireAfterSeconds";

    public MonRuntimeMongoStoreProvider(MonMongoStoreProvider creator)
      : base(creator) {
      // Each projection is bound to the creator property picked by the lambda. The maximum-samples
      // projection reads SamplesPerDocument.
      _connectionTimeout = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => x.ConnectionTimeout));
      _authDatabase = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => x.AuthDatabase));
      _createDataIndexes = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => x.CreateDataIndexes));
      _createMetadataIndexes = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => x.CreateMetadataIndexes));
      _documentTtl = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => x.DocumentTtl));
      _maxConnectionIdleTime = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => x.MaxConnectionIdleTime));
      _maxSamplesPerDocument = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => x.SamplesPerDocument));
      _noSqlType = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => x.NoSqlType));
      _replicaSet = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => x.ReplicaSet));
      _serverSelectionTimeout = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => x.ServerSelectionTimeout));
      _createMetadata = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => x.CreateMetadata));
    }

    protected override void FillProperties(MonRuntimeObjectPropertyCollection properties) {
      // The base properties go in first, then the Mongo-specific projections are appended.
      base.FillProperties(properties);
      properties.Add(_connectionTimeout);
      properties.Add(_authDatabase);
      properties.Add(_createDataIndexes);
      properties.Add(_createMetadataIndexes);
      properties.Add(_documentTtl);
      properties.Add(_maxConnectionIdleTime);
      properties.Add(_maxSamplesPerDocument);
      properties.Add(_noSqlType);
      properties.Add(_serverSelectionTimeout);
      properties.Add(_replicaSet);
      properties.Add(_createMetadata);
    }

    protected override void UpdateSnapshotCore(MonMongoStoreProvider creator, MonMongoStoreProviderPrototype prevPrototype, MonMongoStoreProviderPrototype curPrototype) {
      // Each projection takes the value from the current prototype. The previous prototype is only
      // handed on to the base class.
      base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);
      _connectionTimeout.UpdateValue(curPrototype.ConnectionTimeout);
      _authDatabase.UpdateValue(curPrototype.AuthDatabase);
      _createDataIndexes.UpdateValue(curPrototype.CreateDataIndexes);
      _createMetadataIndexes.UpdateValue(curPrototype.CreateMetadataIndexes);
      _documentTtl.UpdateValue(curPrototype.DocumentTtl);
      _maxConnectionIdleTime.UpdateValue(curPrototype.MaxConnectionIdleTime);
      _maxSamplesPerDocument.UpdateValue(curPrototype.SamplesPerDocument);
      _noSqlType.UpdateValue(curPrototype.NoSqlType);
      _replicaSet.UpdateValue(curPrototype.ReplicaSet);
      _serverSelectionTimeout.UpdateValue(curPrototype.ServerSelectionTimeout);
      _createMetadata.UpdateValue(curPrototype.CreateMetadata);
    }

    protected override MonMongoStoreDispatcher CreateDispatcherCore(MonRuntimeTimeSeries timeSeries, IMonMongoStoreAddressPrototype storeAddress) {
      return new MonMongoStoreDispatcher(this, timeSeries, storeAddress);
    }

    /// <summary>
    /// The returned result carries one metadata entry per new dispatcher, in dispatcher order, and
    /// tells the caller whether cached ids should be refreshed.
    /// </summary>
    protected override async Task<MonPrepareResult> PrepareStoreCoreAsync(CancellationToken cancellationToken, MonMongoStoreProviderPrototype prototype, MonMongoStoreDispatcher[] newDispatchers, int blockIndex) {
      // Metadata preparation is skipped when there are no new dispatchers, so no client is created
      // and an empty array is returned.
      var resultIndexes = newDispatchers.Any() ? await PrepareTimeSeriesMetadataAsync(prototype, cancellationToken, newDispatchers).ConfigureAwait(false) : Array.Empty<MonMongoDispatcherMetadata>();

      // Data-collection indexes are only created for the first block, so calls for later blocks do
      // not repeat the index request.
      if (blockIndex == 0)
        PrepareTimeSeriesDataCollection(cancellationToken, prototype);

      bool refreshCachedNuids;

      // Worked cases: with CreateMetadata on, the flag is true for any block. With CreateMetadata
      // off and CreateDataIndexes on, block 0 gives true and block 1 gives false. With both off,
      // it is always false.
      if (prototype.CreateMetadata)
        refreshCachedNuids = true;
      else if (blockIndex == 0 && prototype.CreateDataIndexes)
        refreshCachedNuids = true;
      else
        refreshCachedNuids = false;

      return new MonPrepareResult(resultIndexes, refreshCachedNuids);
    }

    /// <summary>
    /// When any of the five connection or layout settings differs from the saved copy, the signal
    /// is turned on and all five copies are overwritten together. The next validation with the same
    /// prototype therefore leaves the signal alone.
    /// </summary>
    protected override void ValidateStoreProviderCore(MonImmutableTrue signal, MonMongoStoreProviderPrototype prototype) {
      base.ValidateStoreProviderCore(signal, prototype);

      if (_savedNoSqlType != prototype.NoSqlType || _savedReplicaSet != prototype.ReplicaSet || _savedCreateDataIndexes != prototype.CreateDataIndexes || _savedCreateMetadataIndexes != prototype.CreateMetadataIndexes || _savedCreateMetadata != prototype.CreateMetadata) {
        signal.TurnOn();
        _savedNoSqlType = prototype.NoSqlType;
        _savedReplicaSet = prototype.ReplicaSet;
        _savedCreateDataIndexes = prototype.CreateDataIndexes;
        _savedCreateMetadataIndexes = prototype.CreateMetadataIndexes;
        _savedCreateMetadata = prototype.CreateMetadata;
      }
    }

    /// <summary>
    /// Builds two upserts per series and sends them all in one bulk write. createDocument picks the
    /// concrete document type, and fillUpdates adds type-specific update entries. Each series is
    /// keyed by its time-series id and the period start, so repeated batches for the same period
    /// merge into one document.
    /// </summary>
    private async Task WriteGenericData<T>(CancellationToken cancellationToken, MonMongoStoreProviderPrototype prototype, Tuple<MonMongoStoreDispatcher, MonSingleValueDataPoint[]>[] data, Func<T> createDocument, Action<List<UpdateDefinition<T>>, UpdateDefinitionBuilder<T>> fillUpdates) where T : MonMongoTimeSeriesDataDocument {
      List<MongoDB.Driver.WriteModel<T>> documents = new List<WriteModel<T>>();

      foreach (var item in data)
      {
        MonMongoStoreDispatcher dispatcher = item.Item1;

        // The period start comes from the first point alone. Every later point of this item is
        // placed in the same document relative to it, so the caller must supply points from one
        // period.
        DateTime zeroTime = dispatcher.PathInfo.GetZeroTime(item.Item2[0].UtcTime);

        // This filter selects the single document for this series and period. Both upserts of the
        // item use it.
        FilterDefinition<T> filter = MongoDB.Driver.Builders<T>.Filter.Where(x => dispatcher.MetaInfo.TimeSeriesId == x.tsid && x.tzero == zeroTime);

        T d = createDocument();
        List<UpdateDefinition<T>> sampleSets = new List<UpdateDefinition<T>>();
        d.tzero = zeroTime;
        d.tsid = dispatcher.MetaInfo.TimeSeriesId;
        // Starting vmin at the largest double and vmax at the most negative one lets the first
        // sample replace both.
        d.vmin = Double.MaxValue;
        d.vmax = Double.MinValue;
        d.nsamples = 0;
        // This local document is never sent. It gathers the batch's min, max, first and last times
        // and sample count, which become the update values below.
        d.vsamples = new double[prototype.SamplesPerDocument];

        // The number of processed points is capped at the document capacity. For example, 5 points
        // with SamplesPerDocument 3 give maxIndex 3, and the last two points are not written by
        // this call.
        int maxIndex = item.Item2.Length > prototype.SamplesPerDocument ? prototype.SamplesPerDocument : item.Item2.Length;

        for (int sampleIndex = 0; sampleIndex < maxIndex; sampleIndex++)
        {
          MonSingleValueDataPoint p = item.Item2[sampleIndex];

          // The slot is the floor of the sample's offset from the period start divided by
          // SampleDivisionStep ticks. For example, a step of 10,000,000 ticks (one second) and a
          // point 2.5 s after zeroTime give 25,000,000 / 10,000,000 = 2.5, which floors to slot 2.
          // The decimal division keeps the fraction exact before flooring.
          Int64 pMax = (Int64)(Math.Floor((decimal)(p.UtcTime - zeroTime).Ticks / dispatcher.PathInfo.SampleDivisionStep));

          if (d.vmin > p.Value)
            d.vmin = p.Value;

          if (d.vmax < p.Value)
            d.vmax = p.Value;

          d.vsamples[pMax] = p.Value;
          int slot = (int)pMax;
          // Each sample becomes its own element update, so only the touched slots of a stored
          // array are overwritten and the other slots keep earlier values.
          sampleSets.Add(Builders<T>.Update.Set(x => x.vsamples[slot], p.Value));

          // tfirst is set only once, from the first processed point. tlast ends as the last
          // processed point's time, so both follow input order rather than the earliest and latest
          // times.
          if (d.tfirst == default)
            d.tfirst = p.UtcTime;

          d.tlast = p.UtcTime;
          d.nsamples += 1;
        }

        UpdateDefinitionBuilder<T> builder = new UpdateDefinitionBuilder<T>();
        // These update definitions merge vmin, vmax, tfirst, tlast, nsamples and the written
        // sample slots into an existing document, together with the extra entries from fillUpdates.
        List<MongoDB.Driver.UpdateDefinition<T>> updates = new List<UpdateDefinition<T>>
                                                           {
                                                             builder.Min(x => x.vmin, d.vmin),
                                                             builder.Max(x => x.vmax, d.vmax),
                                                             builder
                                                               .Min(x => x.tfirst, d.tfirst)
                                                               .Max(x => x.tlast, d.tlast),
                                                             builder.Inc(x => x.nsamples, d.nsamples),
                                                             builder.SetOnInsert(x => x.tzero, d.tzero).SetOnInsert(x => x.tsid, d.tsid)
                                                           };

        // The element sets follow the summary updates, so one combined update carries the whole
        // batch for this series.
        updates.AddRange(sampleSets);

        // The type-specific entries, such as the expiry field, are appended here. A null callback
        // adds nothing.
        fillUpdates?.Invoke(updates, builder);

        // The first upsert creates the document with an empty sample array when it is missing;
        // the second merges this batch into the document for the same series and period.
        documents.Add(new UpdateOneModel<T>(filter, builder.SetOnInsert(x => x.vsamples, new double[prototype.SamplesPerDocument])) { IsUpsert = true });
        // The array insert and the element sets are kept in separate updates because MongoDB
        // rejects one update that writes both an array path and paths inside it. With no options
        // passed, the bulk write is ordered, so the first upsert runs before the second.
        documents.Add(new UpdateOneModel<T>(filter, builder.Combine(updates)) { IsUpsert = true });
      }

      // SavedDatabase and the connection settings are read at write time, so a changed prototype
      // applies to the next write without caching a client.
      IMongoCollection<T> timeSeriesData = new MongoClient(GetFrozenConnectionSettings()).GetDatabase(SavedDatabase).GetCollection<T>(TIME_SERIES_DATA_COLLECTION);
      await timeSeriesData.BulkWriteAsync(documents, null, cancellationToken).ConfigureAwait(false);
    }

    protected override async Task WriteDataCoreAsync(CancellationToken cancellationToken, MonMongoStoreProviderPrototype prototype, Tuple<MonMongoStoreDispatcher, MonSingleValueDataPoint[]>[] data, int blockIndex) {
      // The store type picks both the document class and the expiry scheme. Any other value
      // throws.
      switch (prototype.NoSqlType) {
        case MonNoSqlType.MongoDb:
          await WriteGenericData(cancellationToken, prototype, data, () => new MonMongoDbTimeSeriesDataDocument(), (updates, builder) => {
            // expireAt becomes the earlier of its stored value and now plus DocumentTtl seconds.
            // Together with the zero-delay TTL index on expireAt, this schedules removal of the
            // document.
            updates.Add(builder.Min(x => x.expireAt, DateTime.UtcNow.AddSeconds(prototype.DocumentTtl)));
          }).ConfigureAwait(false);

          break;
        case MonNoSqlType.CosmosDb:
          await WriteGenericData(cancellationToken, prototype, data, () => new MonCosmosTimeSeriesDataDocument(), (updates, builder) => {
            // Cosmos documents get their ttl field set to DocumentTtl on every write.
            updates.Add(builder.Set(x => x.ttl, prototype.DocumentTtl));
          }).ConfigureAwait(false);

          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Creates metadata indexes if requested, builds one metadata document per dispatcher, upserts
    /// them when CreateMetadata is on and returns their ids. The ids are returned even when nothing
    /// is written, so dispatchers always receive a document id.
    /// </summary>
    private async Task<IList<MonMongoDispatcherMetadata>> PrepareTimeSeriesMetadataAsync(MonMongoStoreProviderPrototype proto, CancellationToken cancellationToken, MonMongoStoreDispatcher[] newDispatchers) {
      MongoClient client = new MongoClient(GetFrozenConnectionSettings());
      IMongoDatabase db = client.GetDatabase(SavedDatabase);

      IMongoCollection<MonMongoTimeSeriesMetaDocument> tsmeta = db.GetCollection<MonMongoTimeSeriesMetaDocument>(TIME_SERIES_META_DATA_COLLECTION);

      // Both flags are needed: the four ascending metadata indexes are only built when metadata
      // documents are also written.
      if (proto.CreateMetadata && proto.CreateMetadataIndexes) {
        List<CreateIndexModel<MonMongoTimeSeriesMetaDocument>> list = new List<CreateIndexModel<MonMongoTimeSeriesMetaDocument>>();

        IndexKeysDefinitionBuilder<MonMongoTimeSeriesMetaDocument> builder = Builders<MonMongoTimeSeriesMetaDocument>.IndexKeys;

        CreateIndexModel<MonMongoTimeSeriesMetaDocument> indexDefinition1 = new CreateIndexModel<MonMongoTimeSeriesMetaDocument>(builder.Ascending(x => x.suid));
        list.Add(indexDefinition1);

        CreateIndexModel<MonMongoTimeSeriesMetaDocument> indexDefinition2 = new CreateIndexModel<MonMongoTimeSeriesMetaDocument>(builder.Ascending(x => x.puid));
        list.Add(indexDefinition2);

        CreateIndexModel<MonMongoTimeSeriesMetaDocument> indexDefinition3 = new CreateIndexModel<MonMongoTimeSeriesMetaDocument>(builder.Ascending(x => x.tspath));
        list.Add(indexDefinition3);

        CreateIndexModel<MonMongoTimeSeriesMetaDocument> indexDefinition4 = new CreateIndexModel<MonMongoTimeSeriesMetaDocument>(builder.Ascending(x => x.tsuid));
        list.Add(indexDefinition4);

        await tsmeta.Indexes.CreateManyAsync(list, cancellationToken).ConfigureAwait(false);
      }

      var documentsToWrite = new List<WriteModel<MonMongoTimeSeriesMetaDocument>>();

      List<MonMongoDispatcherMetadata> resultMeta = new List<MonMongoDispatcherMetadata>();
      var documents = new List<MonMongoTimeSeriesMetaDocument>();
      
      // The server uid is stored as Base64 of its raw bytes in every metadata document of this
      // call.
      string serverUid = Convert.ToBase64String(Context.GetServerUid().ToByteArray());

      foreach (var store in newDispatchers)
      {
        string documentId;

        // The document id depends on the address type. A custom address supplies its own key,
        // while a hash address uses the series stamp, combined with the server uid when
        // UseServerUidInHashAddresses is set. Any other address type throws NotSupportedException
        // before anything is written.
        switch (store.FrozenAddress)
        {
          case MonMongoStoreCustomAddressPrototype customAddress:
            documentId = customAddress.Key;
            break;
          case MonMongoStoreHashAddressPrototype _:
            documentId = proto.UseServerUidInHashAddresses ? MonMosUtils.GetUniqueObjectKey(Context.GetServerUid(), store.TimeSeries.Stamp) : store.TimeSeries.Stamp.ToBase64();
            break;
          default:
            throw new NotSupportedException("Address is not supported");
        }

        MonMongoTimeSeriesMetaDocument document = new MonMongoTimeSeriesMetaDocument
                                                  {
                                                    Id =  documentId,
                                                    puid = Stamp.ToBase64(),
                                                    suid = serverUid,
                                                    tsuid = store.TimeSeries.Stamp.ToBase64(),
                                                    tspath = store.FrozenSeriesPath,
                                                    com = store.FrozenComment
                                                  };

        // This is a replace-with-upsert keyed by Id, so preparing the same series again overwrites
        // its metadata document instead of adding a duplicate.
        var writeModel = new ReplaceOneModel<MonMongoTimeSeriesMetaDocument>(Builders<MonMongoTimeSeriesMetaDocument>.Filter.Where(x => x.Id == document.Id), document) {
                                                                                                                                                                                IsUpsert = true
                                                                                                                                                                              };
        documentsToWrite.Add(writeModel);
        documents.Add(document);
      }

      // The bulk write is skipped when metadata is disabled or no documents were built.
      if (proto.CreateMetadata && documentsToWrite.Any())
        await tsmeta.BulkWriteAsync(documentsToWrite, null, cancellationToken).ConfigureAwait(false);

      // Result order follows newDispatchers, since documents were added in the same loop.
      resultMeta.AddRange(documents.Select(x => new MonMongoDispatcherMetadata(x.Id)));

      return resultMeta;
    }

    /// <summary>
    /// Creates seven ascending single-field indexes on the data collection, plus any extra ones
    /// added by fillIndexes, in one synchronous request. A null callback adds none.
    /// </summary>
    private void PrepareGenericTimeSeriesCollection<T>(CancellationToken cancellationToken, Action<List<CreateIndexModel<T>>, IndexKeysDefinitionBuilder<T>> fillIndexes) where T : MonMongoTimeSeriesDataDocument {
      var indexOptions = new List<CreateIndexModel<T>>();

      IndexKeysDefinitionBuilder<T> builder = Builders<T>.IndexKeys;

      CreateIndexModel<T> indexDefinition1 = new CreateIndexModel<T>(builder.Ascending(x => x.tzero));
      indexOptions.Add(indexDefinition1);

      CreateIndexModel<T> indexDefinition2 = new CreateIndexModel<T>(builder.Ascending(x => x.nsamples));
      indexOptions.Add(indexDefinition2);

      CreateIndexModel<T> indexDefinition3 = new CreateIndexModel<T>(builder.Ascending(x => x.tfirst));
      indexOptions.Add(indexDefinition3);

      CreateIndexModel<T> indexDefinition4 = new CreateIndexModel<T>(builder.Ascending(x => x.tlast));
      indexOptions.Add(indexDefinition4);

      CreateIndexModel<T> indexDefinition5 = new CreateIndexModel<T>(builder.Ascending(x => x.tsid));
      indexOptions.Add(indexDefinition5);

      CreateIndexModel<T> indexDefinition6 = new CreateIndexModel<T>(builder.Ascending(x => x.vmin));
      indexOptions.Add(indexDefinition6);

      CreateIndexModel<T> indexDefinition7 = new CreateIndexModel<T>(builder.Ascending(x => x.vmax));
      indexOptions.Add(indexDefinition7);

      fillIndexes?.Invoke(indexOptions, builder);

      // The collection name is shared with WriteGenericData, so the indexes cover the documents
      // written there.
      IMongoCollection<T> timeSeriesData = new MongoClient(GetFrozenConnectionSettings()).GetDatabase(SavedDatabase).GetCollection<T>(TIME_SERIES_DATA_COLLECTION);
      timeSeriesData.Indexes.CreateMany(indexOptions, cancellationToken);
    }

    private void PrepareTimeSeriesDataCollection(CancellationToken cancellationToken, MonMongoStoreProviderPrototype prototype) {
      // Nothing is indexed when CreateDataIndexes is off. Otherwise an unknown store type throws.
      if (prototype.CreateDataIndexes) {
        switch (prototype.NoSqlType) {
          case MonNoSqlType.MongoDb:
            this.PrepareGenericTimeSeriesCollection<MonMongoDbTimeSeriesDataDocument>(cancellationToken, (indexes, builder) => {
              // With ExpireAfter set to zero, the TTL index removes each document once the time in
              // its expireAt field has passed, so WriteDataCoreAsync controls expiry through that
              // field.
              CreateIndexModel<MonMongoDbTimeSeriesDataDocument> indexDefinition8 = new CreateIndexModel<MonMongoDbTimeSeriesDataDocument>(builder.Ascending(x => x.expireAt), new CreateIndexOptions() { ExpireAfter = TimeSpan.Zero });
              indexes.Add(indexDefinition8);
            });

            break;
          case MonNoSqlType.CosmosDb:
            // Cosmos data needs no extra index, because its expiry comes from the ttl field
            // written with each document.
            this.PrepareGenericTimeSeriesCollection<MonCosmosTimeSeriesDataDocument>(cancellationToken, null);

            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }
    }

    /// <summary>
    /// Timeouts, replica set, credentials and SSL come from the current known state, while host and
    /// port come from the saved base-class values. All timeout settings are given in milliseconds.
    /// </summary>
    private MongoClientSettings GetFrozenConnectionSettings() {
      GetKnownState(MonRuntimeStateType.Current, out MonMongoStoreProviderPrototype conn);
      MongoClientSettings settings = new MongoClientSettings {
                                                               Server = new MongoServerAddress(SavedHost, SavedPort),
                                                               ConnectTimeout = TimeSpan.FromMilliseconds(conn.ConnectionTimeout),
                                                               SocketTimeout = TimeSpan.FromMilliseconds(conn.RequestTimeout),
                                                               ServerSelectionTimeout = TimeSpan.FromMilliseconds(conn.ServerSelectionTimeout),
                                                               MaxConnectionIdleTime = TimeSpan.FromMilliseconds(conn.MaxConnectionIdleTime)
                                                             };

      // An empty or whitespace replica set name leaves the client in direct single-server mode.
      if (!string.IsNullOrWhiteSpace(conn.ReplicaSet))
        settings.ReplicaSetName = conn.ReplicaSet;

      // The credential is only set when UseCredentials is on, and it authenticates against
      // AuthDatabase.
      if (conn.UseCredentials)
        settings.Credential = MongoDB.Driver.MongoCredential.CreateCredential(conn.AuthDatabase, conn.Username, conn.Password);

      if (conn.UseSsl) {
        settings.UseSsl = true;

        // Full verification uses the driver's certificate check. The two other modes install the
        // same ServerCertificateValidationCallback in place of it. An unknown mode throws.
        switch (conn.SslVerificationMode) {
          case MonSslVerificationMode.NoVerification:
            settings.SslSettings = new SslSettings {
                                                     ServerCertificateValidationCallback = ServerCertificateValidationCallback
                                                   };

            break;
          case MonSslVerificationMode.Full:
            settings.VerifySslCertificate = true;
            break;
          case MonSslVerificationMode.ServerOnlyWithoutChainVerification:
            settings.SslSettings = new SslSettings {
                                                     ServerCertificateValidationCallback = ServerCertificateValidationCallback
                                                   };

            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }

      return settings;
    }
  }
}
