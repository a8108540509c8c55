/*
 * Declares the contract for reading history: a reader gets a data source, read options and the
 * list of item details to read, and returns nothing.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
    public interface IMonHistoryReader<in TDataSource, TRuntimeItem, TBaseAddress>
        where TRuntimeItem : IMonRuntimeHistoryItem
    {
        void ReadHistory(TDataSource proto, MonReadHistoryOptions options, IList<MonHistoryItemDetails<TRuntimeItem, TBaseAddress>> itemsToRead);
    }
}
