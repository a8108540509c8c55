/*
 * Starts a history read for a named feature. Each item tuple carries a key, an info provider, an
 * aggregate calculator and a continuation point, and read groups are returned.
 */
using System.Collections.Generic;
using Opc.Ua.Server;

namespace Briretec.Mos.Core.Runtime.History
{
    public interface IMonHistoryReaderBase
    {
        IEnumerable<MonReadHistoryGroupBase> BeginHistoryRead(string feature, MonReadHistoryParameters @params, IEnumerable<(int key, IMonHistoryItemInfoProvider info, IAggregateCalculator c, MonHistoryContinuePoint continuePoint)> itemsToRead);
    }
}
