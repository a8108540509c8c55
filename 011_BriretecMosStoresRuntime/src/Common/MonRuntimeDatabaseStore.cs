using Briretec.Mos.Stores.Common;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Stores.Runtime.Common
{
    /// <summary>
    /// Runtime base for database stores: adds host, port, database name and the server-uid hashing
    /// option on top of the SSL and credential properties of the base class.
    /// </summary>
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
        /// The saved fields are only read through the protected accessors below; nothing shown here
        /// assigns them, so they keep their defaults (null, 0, false) until a subclass or other
        /// code sets them.
        /// </summary>
        private string?  _savedDatabase;
        private string?  _savedHost;
        private bool     _savedUseServerUidInHash;

        private readonly MonRuntimeSimpleDesignProperty _host;
        private readonly MonRuntimeSimpleDesignProperty _port;
        private readonly MonRuntimeSimpleDesignProperty _database;
        
        private readonly MonRuntimeSimpleDesignProperty _useServerUidInHashAddresses;

#endregion
        
        protected MonRuntimeDatabaseStore(TStore creator)
            : base(creator)
        {
            // The cast only picks the property inside the expression; the creator is constrained
            // to the store provider interface, not to this plugin interface.
            _host = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonDatabasePlugin)x).Host));

            _port = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonDatabasePlugin)x).Port));

            _database = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonDatabasePlugin)x).Database));

            _useServerUidInHashAddresses = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonDatabaseStoreProvider)x).UseServerUidInHashAddresses));
        }

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            // Base properties are added first, so the database fields appear after the security
            // and timeout ones.
            base.FillProperties(properties);
            
            properties.Add(_host);
            properties.Add(_port);
            properties.Add(_database);

            properties.Add(_useServerUidInHashAddresses);
        }

        protected string? SavedHost => _savedHost;

        protected string? SavedDatabase => _savedDatabase;
        
        protected int SavedPort => _savedPort;
    }
}
