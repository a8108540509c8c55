/*
 * Exposes the connection settings of a NoSQL database store as runtime properties. The constructor
 * builds one runtime property object per setting and keeps each in a readonly field. Nine are
 * design-time projections of properties on the creating store, and one is a dedicated password
 * property. FillProperties later hands those same instances to a property collection after the
 * base provider's own entries, so it relies on the constructor having populated every field.
 */
using System;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Common;

#nullable enable

namespace Briretec.Mos.Stores.Runtime.Common
{
    /// <summary>
    /// Generic over the store, prototype, controller, address and key types; derived classes fix
    /// these and inherit the full set of connection properties without declaring them.
    /// </summary>
    public abstract class MonRuntimeNoSqlStoreProvider<TStore, TPrototype, TController, TAddress, TKey> : MonRuntimeStoreProvider<TStore, TPrototype, TController, TAddress, TKey>
        where TStore : IMonDatabaseStoreProvider
        where TPrototype : IMonDatabaseStoreProviderPrototype
        where TController : IMonTSSController<TKey>
        where TAddress : IMonStoreAddressPrototype
        where TKey : MonTSSControllerKey
    {
        /// <summary>
        /// creator is passed to the base constructor first and is then used only to resolve the
        /// property metadata for each projection below.
        /// </summary>
        protected MonRuntimeNoSqlStoreProvider(TStore creator)
            : base(creator)
        {
            // Each projection pairs this provider with the PropertyInfo picked out by the lambda.
            // The cast inside the lambda names the interface that declares the property, and the
            // two trailing arguments are null for every projection in this constructor.
            _host = MonMosUtils.CreateDesigntimePropertyProjection(
                this,
                MonLambdaUtils.GetPropertyInfo<TStore>(
                    creator,
                    x => ((IMonCommonDatabasePlugin)x).Host
                ),
                null,
                null
            );

            _port = MonMosUtils.CreateDesigntimePropertyProjection(
                this,
                MonLambdaUtils.GetPropertyInfo<TStore>(
                    creator,
                    x => ((IMonCommonDatabasePlugin)x).Port
                ),
                null,
                null
            );

            _database = MonMosUtils.CreateDesigntimePropertyProjection(
                this,
                MonLambdaUtils.GetPropertyInfo<TStore>(
                    creator,
                    x => ((IMonCommonDatabasePlugin)x).Database
                ),
                null,
                null
            );

            _useCredentials = MonMosUtils.CreateDesigntimePropertyProjection(
                this,
                MonLambdaUtils.GetPropertyInfo<TStore>(
                    creator,
                    x => ((IMonCommonDatabasePlugin)x).UseCredentials
                ),
                null,
                null
            );

            _username = MonMosUtils.CreateDesigntimePropertyProjection(
                this,
                MonLambdaUtils.GetPropertyInfo<TStore>(
                    creator,
                    x => ((IMonCommonDatabasePlugin)x).Username
                ),
                null,
                null
            );

            // Unlike its neighbours, the password is not projected from creator. It is its own
            // property type, built with an array holding only MonStorePermissions.UpdateStore.
            _password = new MonRuntimeStoreProviderPasswordProperty(
                this,
                new Enum[] { MonStorePermissions.UpdateStore }
            );

            _useSsl = MonMosUtils.CreateDesigntimePropertyProjection(
                this,
                MonLambdaUtils.GetPropertyInfo<TStore>(
                    creator,
                    x => ((IMonCommonDatabasePlugin)x).UseSsl
                ),
                null,
                null
            );

            _sslVerificationMode = MonMosUtils.CreateDesigntimePropertyProjection(
                this,
                MonLambdaUtils.GetPropertyInfo<TStore>(
                    creator,
                    x => ((IMonCommonDatabasePlugin)x).SslVerificationMode
                ),
                null,
                null
            );

            // Request timeout and the server-UID flag are read through
            // IMonCommonDatabaseStoreProvider rather than IMonCommonDatabasePlugin, which declares
            // the connection settings above.
            _requestTimeout = MonMosUtils.CreateDesigntimePropertyProjection(
                this,
                MonLambdaUtils.GetPropertyInfo<TStore>(
                    creator,
                    x => ((IMonCommonDatabaseStoreProvider)x).RequestTimeout
                ),
                null,
                null
            );

            _useServerUidInHashAddresses = MonMosUtils.CreateDesigntimePropertyProjection(
                this,
                MonLambdaUtils.GetPropertyInfo<TStore>(
                    creator,
                    x => ((IMonCommonDatabaseStoreProvider)x).UseServerUidInHashAddresses
                ),
                null,
                null
            );
        }

        protected override void FillProperties(
            MonRuntimeObjectPropertyCollection properties)
        {
            // The base call comes first, so the base provider's properties precede these ten in
            // the collection.
            base.FillProperties(properties);

            // The instances created in the constructor are added as they are; nothing is rebuilt
            // here, so repeated calls add the same objects again.
            properties.Add(_host);
            properties.Add(_port);
            properties.Add(_database);
            properties.Add(_useCredentials);
            properties.Add(_username);
            properties.Add(_password);
            properties.Add(_useSsl);
            properties.Add(_sslVerificationMode);
            properties.Add(_requestTimeout);
            properties.Add(_useServerUidInHashAddresses);
        }

        /* ==========[ PROPERTIES ]========== */

        private readonly MonRuntimeDesigntimeProperty _host;

        private readonly MonRuntimeDesigntimeProperty _port;

        private readonly MonRuntimeDesigntimeProperty _database;

        private readonly MonRuntimeDesigntimeProperty _useCredentials;

        /// <summary>
        /// Typed as the password property class rather than MonRuntimeDesigntimeProperty, since it
        /// is constructed directly instead of through a projection.
        /// </summary>
        private readonly MonRuntimeStoreProviderPasswordProperty _password;

        private readonly MonRuntimeDesigntimeProperty _useSsl;

        private readonly MonRuntimeDesigntimeProperty _username;

        private readonly MonRuntimeDesigntimeProperty _sslVerificationMode;

        private readonly MonRuntimeDesigntimeProperty _requestTimeout;

        private readonly MonRuntimeDesigntimeProperty _useServerUidInHashAddresses;
    }
}
