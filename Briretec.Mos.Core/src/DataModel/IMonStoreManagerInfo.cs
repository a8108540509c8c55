/*
 * Data store manager view in the object tree, listing its store providers and carrying a slot
 * number.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Stores;

namespace Briretec.Mos.Core.DataModel
{
    public interface IMonStoreManagerInfo : IMonObjectTreeManagerInfo, IMonSlotIndexHolder
    {
        IEnumerable<IMonStoreProvider> StoreProviders { get; }
    }
}
