/*
 * Tagset store part that exposes tag options (server, store, time series uid, path, comment and
 * hostname tags) and automatic database creation as runtime design properties. It reports the
 * historian capabilities held in a field and accepts only history addresses of type TAddress. Each
 * history read takes the prototype of the applied state and asks the concrete store for a reader
 * for this store and that prototype. It then passes the options and item list to that reader.
 */
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Server;
using Briretec.Mos.Core.Serializers;
using Briretec.Mos.Core.Stores.Files;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Common.Addresses;
using Briretec.Mos.Stores.Runtime.Common.History;

namespace Briretec.Mos.Stores.Runtime.Common
{
    public abstract partial class MonRuntimeTagsetStore<TStore, TPrototype, TController, TAddress, TControllerKey, TReader> : MonRuntimeDatabaseStore<TStore, TPrototype, TController, TAddress, TControllerKey>
        where TStore : IMonTagsetStoreProvider
        where TPrototype : IMonTagsetStoreProviderPrototype
        where TController : IMonTSSController<TControllerKey>
        where TAddress : IMonTimeSeriesDbStoreAddressPrototype
        where TControllerKey : MonTSSControllerKey
        where TReader : MonHistoryReaderBase, IMonHistoryReader<TPrototype, MonRuntimeTimeSeries, TAddress>
    {
        /// <summary>
        /// Last saved values of the tag and auto-creation options, kept alongside the design
        /// properties that expose them.
        /// </summary>
        private bool _savedAddServerUidTag;
        private bool _savedAddStoreUidTag;
        private bool _savedAddTimeSeriesUidTag;
        private bool _savedAddTimeSeriesPathTag;
        private bool _savedAddTimeSeriesCommentTag;
        private bool _savedAutoDatabaseCreation;
        private bool _savedAddHostnameTag;

        /// <summary>
        /// Readonly, so only a constructor of this class can assign them.
        /// </summary>
        protected readonly string UserAgentHeader;
        protected readonly string ServerUidBase64;

        /// <summary>
        /// Composite format with one placeholder: formatting it with a value x gives "Briretec/"
        /// followed by x.
        /// </summary>
        public const string USER_AGENT_FORMAT = "Briretec/{0}";

        private readonly MonRuntimeSimpleDesignProperty _addServerUidTag;
        private readonly MonRuntimeSimpleDesignProperty _addStoreUidTag;
        private readonly MonRuntimeSimpleDesignProperty _addTimeSeriesUidTag;
        private readonly MonRuntimeSimpleDesignProperty _addTimeSeriesPathTag;
        private readonly MonRuntimeSimpleDesignProperty _addTimeSeriesCommentTag;
        private readonly MonRuntimeSimpleDesignProperty _autoDatabaseCreation;
        private readonly MonRuntimeSimpleDesignProperty _addHostnameTag;
        private readonly MonHistorianCapabilities _historianCapabilities;

        // *******************************************************************************************

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            // Base properties come first, then the six tag options and automatic database
            // creation.
            base.FillProperties(properties);

            properties.Add(_addServerUidTag);
            properties.Add(_addStoreUidTag);
            properties.Add(_addTimeSeriesUidTag);
            properties.Add(_addTimeSeriesPathTag);
            properties.Add(_addTimeSeriesCommentTag);
            properties.Add(_autoDatabaseCreation);
            properties.Add(_addHostnameTag);
        }

        // *******************************************************************************************

        public override MonHistorianCapabilities HistorianCapabilities => _historianCapabilities;

        // *******************************************************************************************

        public override bool IsSupportedHistoryAddress(object address)
        {
            // Type pattern test: null, or any object that is not a TAddress, gives false.
            return address is TAddress;
        }

        // *******************************************************************************************

        protected override void ReadHistoryDataCore(MonReadHistoryOptions options, IList<MonHistoryItemDetails<MonRuntimeTimeSeries, TAddress>> itemsToRead)
        {
            // Reads use the prototype of the Applied state, which GetKnownState returns through
            // the out parameter.
            GetKnownState(MonRuntimeStateType.Applied, out TPrototype proto);

            // CreateReader is called on every read, with this store passed as the historian that
            // the reader base subscribes to for AfterDead.
            var reader = CreateReader(this, proto);
            reader.ReadHistory(proto, options, itemsToRead);
        }

        // *******************************************************************************************

        protected abstract TReader CreateReader(IMonRuntimeHistorian historian, TPrototype proto);

        // *******************************************************************************************
    }
}
