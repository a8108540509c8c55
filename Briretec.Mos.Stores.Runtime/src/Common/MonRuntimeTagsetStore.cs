using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Net.Http;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Common.Addresses;
using Briretec.Mos.Core.Runtime.History;
using Newtonsoft.Json.Linq;
using System.Security;

namespace Briretec.Mos.Stores.Runtime.Common
{
    /// <summary>
    /// Provides common behavior for tagset-based stores.
    /// </summary>
    /// <typeparam name="TStore">Type of the store that can be modified at runtime.</typeparam>
    /// <typeparam name="TPrototype">Type of prototype that can represent a connection string for the database.</typeparam>
    /// <typeparam name="TController">Type of controller.</typeparam>
    /// <typeparam name="TAddress">Type of address.</typeparam>
    /// <typeparam name="TControllerKey">Type of controller key.</typeparam>
    public abstract partial class MonRuntimeTagsetStore<TStore, TPrototype, TController, TAddress, TControllerKey> :
        MonRuntimeDatabaseStore<TStore, TPrototype, TController, TAddress, TControllerKey>
        where TStore : IMonTagsetStoreProvider
        where TPrototype : IMonTagsetStoreProviderPrototype
        where TController : IMonTSSController<TControllerKey>
        where TAddress : IMonTimeSeriesDbStoreAddressPrototype
        where TControllerKey : MonTSSControllerKey
    {
        #region Properties

        /// <summary>
        /// The user-agent format string.
        /// </summary>
        public static readonly string USER_AGENT_FORMAT =
            MonBranding.Current.HttpUserAgent + @"/{0}";

        /// <summary>
        /// Gets a <see cref="MonHistorianCapabilities"/> that indicates the capabilities of the historian.
        /// </summary>
        public override MonHistorianCapabilities HistorianCapabilities
        {
            // The capabilities are held in a read-only field, so every call returns the same
            // instance.
            get { return _historianCapabilities; }
        }

        #endregion

        #region Overridable methods for child classes

        /// <summary>
        /// Fills the properties.
        /// </summary>
        /// <param name="properties">A properties collection to provide.</param>
        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            // Base properties are added before the tag properties, which fixes their order in the
            // property collection.
            base.FillProperties(properties);

            // Self
            properties.Add(_addServerUidTag);
            properties.Add(_addStoreUidTag);
            properties.Add(_addTimeSeriesUidTag);
            properties.Add(_addTimeSeriesPathTag);
            properties.Add(_addTimeSeriesCommentTag);
            properties.Add(_autoDatabaseCreation);
            properties.Add(_addHostnameTag);
        }

        #endregion

        #region Overridden methods

        /// <summary>
        /// Updates the specified creator snapshot.
        /// </summary>
        /// <param name="creator">A creator of this object.</param>
        /// <param name="prevPrototype">The previous prototype.</param>
        /// <param name="curPrototype">The current prototype.</param>
        /// <exception cref="ArgumentNullException">Any of the parameters is <c>null</c> object.</exception>
        protected override void UpdateSnapshotCore(TStore creator, TPrototype prevPrototype, TPrototype curPrototype)
        {
            // The base snapshot is updated first so that inherited database-store properties are
            // current before the tag settings are refreshed.
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            // Every tag property, including the host name tag, is refreshed from the current
            // prototype.
            _addServerUidTag.UpdateValue(curPrototype.AddServerUidTag);
            _addStoreUidTag.UpdateValue(curPrototype.AddStoreUidTag);
            _addTimeSeriesUidTag.UpdateValue(curPrototype.AddTimeSeriesUidTag);
            _addTimeSeriesPathTag.UpdateValue(curPrototype.AddTimeSeriesPathTag);
            _addTimeSeriesCommentTag.UpdateValue(curPrototype.AddTimeSeriesCommentTag);
            _autoDatabaseCreation.UpdateValue(curPrototype.AutoDatabaseCreation);
            _addHostnameTag.UpdateValue(curPrototype.AddHostnameTag);
        }

        /// <summary>
        /// Validate the store provider.
        /// </summary>
        /// <param name="signal">A signal to be set if detecting a store provider that has breaking change.</param>
        /// <param name="prototype">A valid <see cref="IMonStoreProviderPrototype"/> implementation.</param>
        /// <exception cref="ArgumentNullException">Any of the parameter is <c>null</c> object.</exception>
        protected override void ValidateStoreProviderCore(MonImmutableTrue signal, TPrototype prototype)
        {
            base.ValidateStoreProviderCore(signal, prototype);

            // Any change to one of these tag flags, including the host name tag, raises the
            // breaking-change signal, because each flag changes the tag set that is written with
            // every point.
            if (_savedAddServerUidTag != prototype.AddServerUidTag ||
                _savedAddStoreUidTag != prototype.AddStoreUidTag ||
                _savedAddTimeSeriesUidTag != prototype.AddTimeSeriesUidTag ||
                _savedAddTimeSeriesPathTag != prototype.AddTimeSeriesPathTag ||
                _savedAddTimeSeriesCommentTag != prototype.AddTimeSeriesCommentTag ||
                _savedAutoDatabaseCreation != prototype.AutoDatabaseCreation ||
                _savedAddHostnameTag != prototype.AddHostnameTag)
            {
                // The saved values are refreshed only when something differs, so a signal is
                // raised once per change and not on every validation.
                signal.TurnOn();

                _savedAddServerUidTag = prototype.AddServerUidTag;
                _savedAddStoreUidTag = prototype.AddStoreUidTag;
                _savedAddTimeSeriesUidTag = prototype.AddTimeSeriesUidTag;
                _savedAddTimeSeriesPathTag = prototype.AddTimeSeriesPathTag;
                _savedAddTimeSeriesCommentTag = prototype.AddTimeSeriesCommentTag;
                _savedAutoDatabaseCreation = prototype.AutoDatabaseCreation;
                _savedAddHostnameTag = prototype.AddHostnameTag;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Saved add server UID tag value.
        /// </summary>
        private bool _savedAddServerUidTag;

        /// <summary>
        /// Saved add store UID tag value.
        /// </summary>
        private bool _savedAddStoreUidTag;

        /// <summary>
        /// Saved add time series UID tag value.
        /// </summary>
        private bool _savedAddTimeSeriesUidTag;

        /// <summary>
        /// Saved add time series path tag value.
        /// </summary>
        private bool _savedAddTimeSeriesPathTag;

        /// <summary>
        /// Saved add time series comment tag value.
        /// </summary>
        private bool _savedAddTimeSeriesCommentTag;

        /// <summary>
        /// Saved auto database creation value.
        /// </summary>
        private bool _savedAutoDatabaseCreation;

        /// <summary>
        /// Saved add host name tag value.
        /// </summary>
        private bool _savedAddHostnameTag;

        #endregion

        #region Variables

        /// <summary>
        /// The user-agent header.
        /// </summary>
        protected readonly string UserAgentHeader;

        /// <summary>
        /// A base-64 encoded representation of a server UID.
        /// </summary>
        protected readonly string ServerUidBase64;

        #endregion

        #region Design properties

        /// <summary>
        /// A design property for <see cref="IMonTagsetStoreProvider.AddServerUidTag"/>.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _addServerUidTag;

        /// <summary>
        /// A design property for <see cref="IMonTagsetStoreProvider.AddStoreUidTag"/>.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _addStoreUidTag;

        /// <summary>
        /// A design property for <see cref="IMonTagsetStoreProvider.AddTimeSeriesUidTag"/>.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _addTimeSeriesUidTag;

        /// <summary>
        /// A design property for <see cref="IMonTagsetStoreProvider.AddTimeSeriesPathTag"/>.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _addTimeSeriesPathTag;

        /// <summary>
        /// A design property for <see cref="IMonTagsetStoreProvider.AddTimeSeriesCommentTag"/>.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _addTimeSeriesCommentTag;

        /// <summary>
        /// A design property for <see cref="IMonTagsetStoreProvider.AutoDatabaseCreation"/>.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _autoDatabaseCreation;

        /// <summary>
        /// A design property for <see cref="IMonTagsetStoreProvider.AddHostnameTag"/>.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _addHostnameTag;

        /// <summary>
        /// A <see cref="MonHistorianCapabilities"/> that indicates the capabilities of the historian.
        /// </summary>
        private readonly MonHistorianCapabilities _historianCapabilities;

        #endregion
    }
}
