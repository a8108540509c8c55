/*
 * A sealed, ordered container of method input arguments keyed by MonTextId and owned by a
 * MonExpression. Its only constructor passes the owner and the initial items to
 * MonOrderedObjectContainer and fixes the collection kind to SimpleCollection.
 */
using System.Collections.Generic;
using Briretec.Common;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Method
{
    public sealed
        class MonMethodInputArgumentCollection :
        MonOrderedObjectContainer<MonTextId, IMonMethodInputArgument, MonExpression>
    {
        public MonMethodInputArgumentCollection(
            MonExpression owner,
            IEnumerable<IMonMethodInputArgument> items
        ) : base(owner, items, MonInternalCollectionKind.SimpleCollection)
        {
        }
    }
}
