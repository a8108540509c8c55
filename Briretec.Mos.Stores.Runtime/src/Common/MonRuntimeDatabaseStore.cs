/*
 * Adds host, port, database and the server-UID-in-hash-addresses flag to a runtime SSL store as
 * design properties, and detects when those connection settings change. The constructor projects
 * each setting from the creator, FillProperties registers the projections after the base ones, and
 * UpdateSnapshotCore copies each new prototype's values into them. ValidateStoreProviderCore
 * compares the prototype with the saved values, turns the signal on when any of them differs, and
 * saves the new values; subclasses read three of them back.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Stores.Runtime.Common
{
    public abstract class MonRuntimeDatabaseStore<TStore, TPrototype, TController, TAddress, TKey>
        : MonRuntimeSslStore<TStore, TPrototype, TController, TAddress, TKey>
        where TStore : IMonDatabaseStoreProvider
        where TPrototype : IMonDatabaseStoreProviderPrototype
        where TController : IMonTSSController<TKey>
        where TAddress : IMonStoreAddressPrototype
        where TKey : MonTSSControllerKey
    {
#region Fields

        //Saved Properties

        private int      _savedPort;
        /// <summary>
        /// The saved fields hold the server and database in force since the last preparation;
        /// ValidateStoreProviderCore sets them.
        /// </summary>
        private string?  _savedDatabase;
        private string?  _savedHost;
        /// <summary>
        /// This flag is saved alongside the connection values but, unlike host, port and database,
        /// has no accessor for subclasses.
        /// </summary>
        private bool     _savedUseServerUidInHash;

        private readonly MonRuntimeSimpleDesignProperty _host;
        private readonly MonRuntimeSimpleDesignProperty _port;
        private readonly MonRuntimeSimpleDesignProperty _database;
        
        private readonly MonRuntimeSimpleDesignProperty _useServerUidInHashAddresses;

#endregion
        
        /// <summary>
        /// Each lambda only picks which creator property to project, and the cast inside it names
        /// the interface that declares that property.
        /// </summary>
        protected MonRuntimeDatabaseStore(TStore creator)
            : base(creator)
        {
            _host = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonDatabasePlugin)x).Host));

            _port = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonDatabasePlugin)x).Port));

            _database = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonDatabasePlugin)x).Database));

            _useServerUidInHashAddresses = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonDatabaseStoreProvider)x).UseServerUidInHashAddresses));
        }

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            base.FillProperties(properties);
            
            properties.Add(_host);
            properties.Add(_port);
            properties.Add(_database);

            properties.Add(_useServerUidInHashAddresses);
        }

        /// <summary>
        /// The base values are refreshed first; only curPrototype is read here, so prevPrototype
        /// has no effect on the database properties.
        /// </summary>
        protected override void UpdateSnapshotCore(TStore creator, TPrototype prevPrototype, TPrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            _host.UpdateValue(((IMonCommonDatabasePlugin)curPrototype).Host);
            _port.UpdateValue(((IMonCommonDatabasePlugin)curPrototype).Port);
            _database.UpdateValue(((IMonCommonDatabasePlugin)curPrototype).Database);
            _useServerUidInHashAddresses.UpdateValue(((IMonCommonDatabaseStoreProvider)curPrototype).UseServerUidInHashAddresses);
        }

        /// <summary>
        /// Another server or database prepares the series again; the values in force are saved.
        /// </summary>
        protected override void ValidateStoreProviderCore(MonImmutableTrue signal, TPrototype prototype)
        {
            base.ValidateStoreProviderCore(signal, prototype);

            // These casts assume the prototype implements both interfaces; one that does not
            // throws InvalidCastException here.
            var plugin = (IMonCommonDatabasePlugin)prototype;
            var useServerUid = ((IMonCommonDatabaseStoreProvider)prototype).UseServerUidInHashAddresses;
            // String comparison is ordinal and case-sensitive, so "db1" changing to "DB1" counts
            // as a change. The saved fields start as null, 0 and false, so the first call turns
            // the signal on unless the prototype holds exactly those values.
            if (_savedHost != plugin.Host || _savedPort != plugin.Port || _savedDatabase != plugin.Database ||
                _savedUseServerUidInHash != useServerUid)
            {
                // All four values are overwritten together, so a repeat call with the same
                // prototype finds no difference and leaves the signal alone.
                signal.TurnOn();
                _savedHost = plugin.Host;
                _savedPort = plugin.Port;
                _savedDatabase = plugin.Database;
                _savedUseServerUidInHash = useServerUid;
            }
        }

        /// <summary>
        /// These return the values saved at the last detected change, not the current prototype's,
        /// so subclasses get the settings the last preparation used.
        /// </summary>
        protected string? SavedHost => _savedHost;

        protected string? SavedDatabase => _savedDatabase;
        
        protected int SavedPort => _savedPort;
    }
}
