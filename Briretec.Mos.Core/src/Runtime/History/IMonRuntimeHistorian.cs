/*
 * A runtime historian object that starts history reads with the same item tuple shape as
 * IMonHistoryReaderBase, but without a feature name. It also reports whether it is enabled and
 * what it supports.
 */
using System.Collections.Generic;
using Opc.Ua.Server;

namespace Briretec.Mos.Core.Runtime.History
{
    public interface IMonRuntimeHistorian : IMonRuntimeObject
    {
        IEnumerable<MonReadHistoryGroupBase> BeginHistoryRead(MonReadHistoryParameters @params, IEnumerable<(int key, IMonHistoryItemInfoProvider info, IAggregateCalculator c, MonHistoryContinuePoint continuePoint)> itemsToRead);

        bool IsEnabled { get; }
        MonHistorianCapabilities HistorianCapabilities { get; }
    }
}
