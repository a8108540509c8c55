/*
 * Exposes the store providers for the object tree. Configure rejects a null context, then stores
 * the store manager's provider sequence as returned, without copying or filtering it.
 */
using System;
using System.Collections.Generic;

using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Stores;

namespace Briretec.Mos.Core.DataModel
{
    public class MonStoreManagerInfo : MonObjectTreeManagerInfo, IMonStoreManagerInfo
    {
        public IEnumerable<IMonStoreProvider> StoreProviders { get; set; }

        public override void Configure([NotNull] IMonContext context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            StoreProviders = context.StoreManager.StoreProviders;
        }
    }
}
