/*
 * The output-argument counterpart of the input-argument collection: a sealed, ordered container
 * keyed by MonTextId and owned by a MonExpression. Its only constructor passes the owner and the
 * items to the base class with the SimpleCollection kind.
 */
using System.Collections.Generic;
using Briretec.Common;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Method
{
    public sealed class MonMethodOutputArgumentCollection :
        MonOrderedObjectContainer<MonTextId, IMonMethodOutputArgument, MonExpression>
    {
        public MonMethodOutputArgumentCollection(
            MonExpression owner,
            IEnumerable<IMonMethodOutputArgument> items
        ) : base(owner, items, MonInternalCollectionKind.SimpleCollection)
        {
        }
    }
}
