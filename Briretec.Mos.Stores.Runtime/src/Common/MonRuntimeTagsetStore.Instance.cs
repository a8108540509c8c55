using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.Runtime.Common
{
    /// <summary>
    /// Construction of <see cref="MonRuntimeTagsetStore{TStore,TPrototype,TController,TAddress,TControllerKey}"/>:
    /// the design properties of the tag settings, the user agent and the server uid.
    /// </summary>
    public abstract partial class MonRuntimeTagsetStore<TStore, TPrototype, TController, TAddress, TControllerKey>
    {
        /// <summary>
        /// Constructs an instance.
        /// </summary>
        /// <param name="creator">A store that creates this instance.</param>
        protected MonRuntimeTagsetStore(TStore creator)
            : base(creator)
        {
            // The user agent carries the major.minor version of this assembly, e.g. 3.1 for 3.1.0.0.
            var version = typeof(MonRuntimeTagsetStore<TStore, TPrototype, TController, TAddress, TControllerKey>).Assembly.GetName().Version;
            UserAgentHeader = string.Format(USER_AGENT_FORMAT, version.ToString(2));
            ServerUidBase64 = System.Convert.ToBase64String(Context.GetServerUid().ToByteArray());

            _addServerUidTag = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonTagsetStoreProvider)x).AddServerUidTag));
            _addStoreUidTag = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonTagsetStoreProvider)x).AddStoreUidTag));
            _addTimeSeriesUidTag = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonTagsetStoreProvider)x).AddTimeSeriesUidTag));
            _addTimeSeriesPathTag = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonTagsetStoreProvider)x).AddTimeSeriesPathTag));
            _addTimeSeriesCommentTag = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonTagsetStoreProvider)x).AddTimeSeriesCommentTag));
            _autoDatabaseCreation = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonTagsetStoreProvider)x).AutoDatabaseCreation));
            _addHostnameTag = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => ((IMonCommonTagsetStoreProvider)x).AddHostnameTag));

            // A tagset store reads raw history and its bounds.
            _historianCapabilities = new MonHistorianCapabilities(true, true);
        }

        /// <summary>
        /// The application name sent to the database server with each connection: the user agent.
        /// </summary>
        protected string ApplicationName => UserAgentHeader;
    }
}
