/*
 * The runtime side of a store provider. It attaches, detaches and swaps the controllers that link
 * running time series to store addresses, and raises events on start, stop, data writes and
 * errors. It also shows its backlog folder and settings as read-only values.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.TimeSeries.Runtime;

namespace Briretec.Mos.Core.Stores.Runtime
{
    public interface IMonRuntimeStoreProvider :
        IMonRuntimeHistorian, IMonRuntimeOpcUaOrganize
    {
        event EventHandler AfterStart;

        event EventHandler AfterStop;

        event EventHandler<MonWriteDataEventArgs> WriteDataEvent;

        event EventHandler<Exception> StoreError;

        void AddController(MonRuntimeTimeSeries series, IMonStoreAddressPrototype addressProt);

        void RemoveController(MonRuntimeTimeSeries series, IMonStoreAddressPrototype addressProt);

        /// <summary>
        /// Takes the current address first and the previous one second.
        /// </summary>
        void ReplaceController(
            MonRuntimeTimeSeries series, IMonStoreAddressPrototype currentAddress,
            IMonStoreAddressPrototype previousAddress);

        void ShowValuesOverflowMessage(MonRuntimeTimeSeries timeSeries);

        /// <summary>
        /// The name of the store in its current state.
        /// </summary>
        MonTextId GetId();

        string FeatureBase { get; }

        string BacklogFolder { get; }

        /// <summary>
        /// Read-only counterparts of the backlog values that IMonCommonStoreProvider lets callers
        /// set.
        /// </summary>
        MonBacklogMode BacklogMode { get; }

        int BacklogFileSize { get; }

        int BacklogFilesCount { get; }

        int BacklogBufferSize { get; }

        int BacklogFlushPeriod { get; }
    }
}
