/*
 * Holds the access entries of one owner in an ordered container keyed by their stamp IDs, and
 * fills it from the given entries as a simple collection.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Security
{
    public class MonLocalClientPermissionsCollection : MonOrderedObjectContainer
        <
            MonStampId,
            MonLocalClientAccessInfo,
            IMonLocalClientAccessObject
        >
    {
        internal MonLocalClientPermissionsCollection(IMonLocalClientAccessObject owner, IEnumerable<MonLocalClientAccessInfo> items) :
            base(owner, items, MonInternalCollectionKind.SimpleCollection)
        {
        }
    }
}
