using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Common.Addresses;
using Briretec.Mos.Stores.StandardSql;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Stores.Runtime.Common
{
    /// <summary>
    /// Provides common behavior for database stores.
    /// </summary>
    /// <typeparam name="TStore">Type of the store that can be modified at runtime.</typeparam>
    /// <typeparam name="TPrototype">Type of prototype that can represent a connection string for the database.</typeparam>
    /// <typeparam name="TController">Type of controller.</typeparam>
    /// <typeparam name="TAddress">Type of address.</typeparam>
    /// <typeparam name="TControllerKey">Type of controller key.</typeparam>
    public abstract class MonRuntimeStandardSqlStore<TStore, TPrototype, TController, TAddress, TControllerKey> :
        MonRuntimeTagsetStore<TStore, TPrototype, TController, TAddress, TControllerKey>
        where TStore : IMonStandardSqlStoreProvider
        where TPrototype : IMonStandardSqlStoreProviderPrototype
        where TController : IMonTSSController<TControllerKey>
        where TAddress : IMonTimeSeriesDbStoreAddressPrototype
        where TControllerKey : MonTSSControllerKey
    {
        #region Instantiation

        /// <summary>
        /// Constructs a instance.
        /// </summary>
        /// <param name="creator">A store that creates this instance.</param>
        protected MonRuntimeStandardSqlStore(TStore creator) : base(creator)
        {
            // Each projection is bound to a creator property through a lambda, so renaming a
            // property on the creator interface must be matched here or the projection points at
            // the wrong member.
            _tablePrefix =
                MonMosUtils.CreateDesignPropertyProjection(this,
                    MonLambdaUtils.GetPropertyInfo(creator, holder => holder.TablePrefix));
            _autoTableCreation =
                MonMosUtils.CreateDesignPropertyProjection(this,
                    MonLambdaUtils.GetPropertyInfo(creator, holder => holder.AutoTableCreation));
            _connectionTimeout =
                MonMosUtils.CreateDesignPropertyProjection(this,
                    MonLambdaUtils.GetPropertyInfo(creator, holder => holder.ConnectionTimeout));
            _schema =
                MonMosUtils.CreateDesignPropertyProjection(this,
                    MonLambdaUtils.GetPropertyInfo(creator, holder => holder.Schema));
            _autoIndexCreation =
                MonMosUtils.CreateDesignPropertyProjection(this,
                    MonLambdaUtils.GetPropertyInfo(creator, holder => holder.AutoIndexCreation));
            _autoSchemaCreation =
                MonMosUtils.CreateDesignPropertyProjection(this,
                    MonLambdaUtils.GetPropertyInfo(creator, holder => holder.AutoSchemaCreation));
            _additionalConnectionStringParameters =
                MonMosUtils.CreateDesignPropertyProjection(this,
                    MonLambdaUtils.GetPropertyInfo(creator, holder => holder.AdditionalConnectionStringParameters));
        }

        #endregion

        #region Overridable methods for child classes

        /// <summary>
        /// Creates the database if does not exist.
        /// </summary>
        /// <param name="prototype">The prototype of the store to create the database using its database credentials.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <param name="applicationName">The application name to be set for the connection.</param>
        /// <returns>A task that represents the operation.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="prototype"/> is <c>null</c> object.</exception>
        protected abstract Task CreateDatabaseAsync(TPrototype prototype, string applicationName, CancellationToken cancellationToken);

        /// <summary>
        /// Creates the schema and grants permissions if the schema does not exist.
        /// </summary>
        /// <param name="prototype">The prototype of the store to connect, create the schema and grant permissions.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <param name="applicationName">The application name to be set for the connection.</param>
        /// <returns>A task that represents the operation.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="prototype"/> is <c>null</c> object.</exception>
        protected abstract Task CreateSchemaAsync(TPrototype prototype, string applicationName, CancellationToken cancellationToken);

        /// <summary>
        /// Creates the database tables if they do not exist.
        /// </summary>
        /// <param name="prototype">The prototype of the store to create the database table using its database credentials.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <param name="applicationName">The application name to be set for the connection.</param>
        /// <returns>A task that represents the operation.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="prototype"/> is <c>null</c> object.</exception>
        protected abstract Task CreateTablesAsync(TPrototype prototype, string applicationName, CancellationToken cancellationToken);

        /// <summary>
        /// Creates the database indexes if they do not exist.
        /// </summary>
        /// <param name="prototype">The prototype of the store to create the database table using its database credentials.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <param name="applicationName">The application name to be set for the connection.</param>
        /// <returns>A task that represents the operation.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="prototype"/> is <c>null</c> object.</exception>
        protected abstract Task CreateIndexesAsync(TPrototype prototype, string applicationName, CancellationToken cancellationToken);

        /// <summary>
        /// Insert metadata if they do not exist.
        /// </summary>
        /// <param name="prototype">The prototype of the store to insert metadata using its database credentials.</param>
        /// <param name="newControllers">An array of new controllers to insert metadata for.</param>
        /// <param name="blockIndex">Index of block to insert metadata for.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <param name="applicationName">The application name to be set for the connection.</param>
        /// <returns>A task that represents the operation. The task result contains a store controller metadata dictionary.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="prototype"/> is <c>null</c> object.</exception>
        protected abstract Task<IList<TControllerKey>> InsertMetadataAsync(TPrototype prototype, TController[] newControllers, int blockIndex, string applicationName, CancellationToken cancellationToken);

        #endregion

        #region Overridden methods

        /// <summary>
        /// Fills the properties.
        /// </summary>
        /// <param name="properties">A properties collection to provide.</param>
        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            // Base properties are added first, so the tag settings come before the SQL settings in
            // the properties collection.
            base.FillProperties(properties);

            // Self
            properties.Add(_tablePrefix);
            // The order here is not the same as the order of the snapshot updates below; adding a
            // new property needs an entry in both places.
            properties.Add(_autoTableCreation);
            properties.Add(_connectionTimeout);
            properties.Add(_schema);
            properties.Add(_autoIndexCreation);
            properties.Add(_autoSchemaCreation);
            properties.Add(_additionalConnectionStringParameters);
        }

        /// <summary>
        /// Updates the specified creator snapshot.
        /// </summary>
        /// <param name="creator">A creator of this object.</param>
        /// <param name="prevPrototype">The previous prototype.</param>
        /// <param name="curPrototype">The current prototype.</param>
        /// <exception cref="ArgumentNullException">Any of the parameters is <c>null</c> object.</exception>
        protected override void UpdateSnapshotCore(TStore creator, TPrototype prevPrototype, TPrototype curPrototype)
        {
            // The base snapshot is updated first so that inherited tag properties are current
            // before the SQL-specific values are refreshed.
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            // Each projection gets the current prototype's value; the previous prototype is not
            // consulted, so values are always overwritten rather than merged.
            _tablePrefix.UpdateValue(curPrototype.TablePrefix);
            _autoTableCreation.UpdateValue(curPrototype.AutoTableCreation);
            _schema.UpdateValue(curPrototype.Schema);
            _connectionTimeout.UpdateValue(curPrototype.ConnectionTimeout);
            _autoIndexCreation.UpdateValue(curPrototype.AutoIndexCreation);
            _autoSchemaCreation.UpdateValue(curPrototype.AutoSchemaCreation);
            _additionalConnectionStringParameters.UpdateValue(curPrototype.AdditionalConnectionStringParameters);
        }

        /// <summary>
        /// Validate the store provider.
        /// </summary>
        /// <param name="signal">A signal to be set if detecting a store provider that has breaking change.</param>
        /// <param name="prototype">A valid <see cref="IMonStoreProviderPrototype"/> implementation.</param>
        /// <exception cref="ArgumentNullException">Any of the parameter is <c>null</c> object.</exception>
        protected override void ValidateStoreProviderCore(MonImmutableTrue signal, TPrototype prototype)
        {
            // The base class checks the tag settings first and may already have turned the signal
            // on; this override only adds more reasons to turn it on.
            base.ValidateStoreProviderCore(signal, prototype);

            // Only layout-affecting settings are compared here; connection timeout and additional
            // connection string parameters are left out, so changing them alone never raises the
            // breaking-change signal.
            if (_savedAutoTableCreation != prototype.AutoTableCreation
                || _savedAutoIndexCreation != prototype.AutoIndexCreation
                || _savedTablePrefix != prototype.TablePrefix
                || _savedSchema != prototype.Schema
                || _savedAutoSchemaCreation != prototype.AutoSchemaCreation)
            {
                // The signal is turned on before the saved values are refreshed, so the same
                // prototype compared a second time no longer differs and does not signal again.
                signal.TurnOn();

                // All saved values are overwritten together, even the ones that did not change, so
                // the next comparison is always against the full last-seen prototype.
                _savedAutoTableCreation = prototype.AutoTableCreation;
                _savedAutoIndexCreation = prototype.AutoIndexCreation;
                _savedTablePrefix = prototype.TablePrefix;
                _savedSchema = prototype.Schema;
                _savedAutoSchemaCreation = prototype.AutoSchemaCreation;
            }
        }

        /// <summary>
        /// Prepares the store to start.
        /// </summary>
        /// <param name="cancellationToken">A cancellation signal.</param>
        /// <param name="prototype">A prototype of the store to prepare.</param>
        /// <param name="newControllers">An array of new controllers to operate.</param>
        /// <param name="blockIndex">An index of controller block that this store operates.</param>
        /// <returns>A task that represents the operation. The task result contains the results of the preparation.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="prototype"/> is <c>null</c> object.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="newControllers"/> is <c>null</c> object.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="blockIndex"/> is out of range.</exception>
        protected override async Task<MonRuntimeStoreProvider<TStore, TPrototype, TController, TAddress, TControllerKey>.MonPrepareResult> PrepareStoreCoreAsync(
            CancellationToken cancellationToken,
            TPrototype prototype,
            TController[] newControllers,
            int blockIndex)
        {
            // The steps run in dependency order: database, then schema, then tables, then indexes,
            // then metadata, because each step needs the object the step before it creates.
            // Reordering them would make later steps target objects that may not exist yet.
            await CreateDatabaseAsync(prototype, ApplicationName, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            await CreateSchemaAsync(prototype, ApplicationName, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            await CreateTablesAsync(prototype, ApplicationName, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            await CreateIndexesAsync(prototype, ApplicationName, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            // Metadata is inserted only for this block's new controllers, and the returned keys
            // are the only content of the prepare result, so a subclass that returns an empty list
            // leaves the store with no controller keys.
            var metadataControllerIds = await InsertMetadataAsync(prototype, newControllers, blockIndex, ApplicationName, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            return new MonRuntimeStoreProvider<TStore, TPrototype, TController, TAddress, TControllerKey>.MonPrepareResult(metadataControllerIds);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Saved auto table creation value.
        /// </summary>
        private bool _savedAutoTableCreation;

        /// <summary>
        /// Saved auto index creation value.
        /// </summary>
        private bool _savedAutoIndexCreation;

        /// <summary>
        /// Saved table prefix value.
        /// </summary>
        private string _savedTablePrefix;

        /// <summary>
        /// Saved schema.
        /// </summary>
        private string _savedSchema;

        /// <summary>
        /// Saved auto schema creation value.
        /// </summary>
        private bool _savedAutoSchemaCreation;

        /// <summary>
        /// A design property for <see cref="IMonCommonStandardSqlStoreProvider.TablePrefix"/>.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _tablePrefix;

        /// <summary>
        /// A design property for <see cref="IMonCommonStandardSqlStoreProvider.AutoTableCreation"/>.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _autoTableCreation;

        /// <summary>
        /// A design property for <see cref="IMonCommonStandardSqlStoreProvider.ConnectionTimeout"/>.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _connectionTimeout;

        /// <summary>
        /// A design property for <see cref="IMonCommonStandardSqlStoreProvider.Schema"/>.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _schema;

        /// <summary>
        /// A design property for <see cref="IMonCommonStandardSqlStoreProvider.AutoIndexCreation"/>.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _autoIndexCreation;

        /// <summary>
        /// A design property for <see cref="IMonCommonStandardSqlStoreProvider.AutoSchemaCreation"/>.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _autoSchemaCreation;

        /// <summary>
        /// A design property for <see cref="IMonCommonStandardSqlStoreProvider.AdditionalConnectionStringParameters"/>.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _additionalConnectionStringParameters;

        #endregion
    }
}
