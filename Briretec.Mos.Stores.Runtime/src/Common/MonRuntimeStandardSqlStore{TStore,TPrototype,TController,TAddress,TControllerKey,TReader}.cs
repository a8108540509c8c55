/*
 * Adds the standard SQL settings to a tagset store: table prefix, schema, connection timeout,
 * extra connection string parameters, and automatic creation of tables, indexes and schema. Each
 * setting is a runtime design property projected from the store provider. FillProperties registers
 * these properties, and UpdateSnapshotCore refreshes them from each current prototype.
 * ValidateStoreProviderCore remembers the last validated values of the settings that shape the
 * database structure, and turns the signal on when any of them changed. Concrete stores supply the
 * steps that create the database, schema, tables and indexes and insert controller metadata in
 * blocks.
 */
using System.Data.Common;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Runtime.Common.History;
using Briretec.Mos.Stores.StandardSql;
using Briretec.Mos.Stores.Common.Addresses;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.TimeSeries.Runtime;

namespace Briretec.Mos.Stores.Runtime.Common
{
    /// <summary>
    /// TReader must both derive from MonHistoryReaderBase and read history for TPrototype items at
    /// TAddress addresses, matching the constraint the tagset base class requires.
    /// </summary>
    public abstract class MonRuntimeStandardSqlStore<TStore, TPrototype, TController, TAddress, TControllerKey, TReader>
        : MonRuntimeTagsetStore<TStore, TPrototype, TController, TAddress, TControllerKey, TReader>
        where TStore : IMonStandardSqlStoreProvider
        where TPrototype : IMonStandardSqlStoreProviderPrototype
        where TController : IMonTSSController<TControllerKey>
        where TAddress : IMonTimeSeriesDbStoreAddressPrototype
        where TControllerKey : MonTSSControllerKey
        where TReader : MonHistoryReaderBase, IMonHistoryReader<TPrototype, MonRuntimeTimeSeries, TAddress>
    {
        /// <summary>
        /// Last validated values compared in ValidateStoreProviderCore; they start as false and
        /// null, so the first validation turns the signal on only if some flag is true or the
        /// prefix or schema is non-null.
        /// </summary>
        private bool _savedAutoTableCreation;
        private bool _savedAutoIndexCreation;
        private string _savedTablePrefix;
        private string _savedSchema;
        private bool _savedAutoSchemaCreation;

        /// <summary>
        /// One projection per provider setting, each bound to this store and created once in the
        /// constructor; only their values change afterwards.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _tablePrefix;
        private readonly MonRuntimeSimpleDesignProperty _autoTableCreation;
        private readonly MonRuntimeSimpleDesignProperty _connectionTimeout;
        private readonly MonRuntimeSimpleDesignProperty _schema;
        private readonly MonRuntimeSimpleDesignProperty _autoIndexCreation;
        private readonly MonRuntimeSimpleDesignProperty _autoSchemaCreation;
        private readonly MonRuntimeSimpleDesignProperty _additionalConnectionStringParameters;

        // *******************************************************************************************

        protected MonRuntimeStandardSqlStore(TStore creator)
            : base(creator)
        {
            // Each lambda names the property through IMonCommonStandardSqlStoreProvider, so the
            // projection refers to the property declared on that interface.
            _tablePrefix = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonStandardSqlStoreProvider)x).TablePrefix));
            _autoTableCreation = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonStandardSqlStoreProvider)x).AutoTableCreation));
            _connectionTimeout = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonStandardSqlStoreProvider)x).ConnectionTimeout));
            _schema = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonStandardSqlStoreProvider)x).Schema));
            _autoIndexCreation = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonStandardSqlStoreProvider)x).AutoIndexCreation));
            _autoSchemaCreation = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonStandardSqlStoreProvider)x).AutoSchemaCreation));
            _additionalConnectionStringParameters = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonStandardSqlStoreProvider)x).AdditionalConnectionStringParameters));
        }

        // *******************************************************************************************

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            // Base properties come first, then the seven SQL settings in this order.
            base.FillProperties(properties);

            properties.Add(_tablePrefix);
            properties.Add(_autoTableCreation);
            properties.Add(_connectionTimeout);
            properties.Add(_schema);
            properties.Add(_autoIndexCreation);
            properties.Add(_autoSchemaCreation);
            properties.Add(_additionalConnectionStringParameters);
        }

        // *******************************************************************************************

        protected override void UpdateSnapshotCore(TStore creator, TPrototype prevPrototype, TPrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            // Values come only from curPrototype; prevPrototype is not consulted here.
            _tablePrefix.UpdateValue(curPrototype.TablePrefix);
            _autoTableCreation.UpdateValue(curPrototype.AutoTableCreation);
            _schema.UpdateValue(curPrototype.Schema);
            _connectionTimeout.UpdateValue(curPrototype.ConnectionTimeout);
            _autoIndexCreation.UpdateValue(curPrototype.AutoIndexCreation);
            _autoSchemaCreation.UpdateValue(curPrototype.AutoSchemaCreation);
            _additionalConnectionStringParameters.UpdateValue(curPrototype.AdditionalConnectionStringParameters);
        }

        // *******************************************************************************************

        protected override void ValidateStoreProviderCore(MonImmutableTrue signal, TPrototype prototype)
        {
            // Base validation runs first; this method can only turn the signal on, never off.
            base.ValidateStoreProviderCore(signal, prototype);

            // Connection timeout and extra connection string parameters are not compared, so a
            // change to only those leaves the signal alone. Example: if the saved prefix is null
            // and the prototype prefix is "T_", the signal turns on and "T_" is saved. A second
            // call with the same prototype then finds no change.
            if (_savedAutoTableCreation != prototype.AutoTableCreation ||
                _savedAutoIndexCreation != prototype.AutoIndexCreation ||
                _savedTablePrefix != prototype.TablePrefix ||
                _savedSchema != prototype.Schema ||
                _savedAutoSchemaCreation != prototype.AutoSchemaCreation)
            {
                // Turned on before the new values are saved; when nothing differs, neither the
                // signal nor the saved values are touched.
                signal.TurnOn();

                // All five values are saved together, so the next call compares every one of them
                // against this prototype.
                _savedAutoTableCreation = prototype.AutoTableCreation;
                _savedAutoIndexCreation = prototype.AutoIndexCreation;
                _savedTablePrefix = prototype.TablePrefix;
                _savedSchema = prototype.Schema;
                _savedAutoSchemaCreation = prototype.AutoSchemaCreation;
            }
        }

        // *******************************************************************************************

        protected abstract void CreateDatabase(TPrototype prototype, string applicationName);

        // *******************************************************************************************

        protected abstract void CreateSchema(TPrototype prototype, string applicationName);

        // *******************************************************************************************

        protected abstract void CreateTables(TPrototype prototype, string applicationName);

        // *******************************************************************************************

        protected abstract void CreateIndexes(TPrototype prototype, string applicationName);

        // *******************************************************************************************

        protected abstract void InsertMetadata(
            TPrototype prototype,
            TController[] newControllers,
            int blockIndex,
            string applicationName,
            out TControllerKey[] newControllerKeys);

        // *******************************************************************************************
    }
}
