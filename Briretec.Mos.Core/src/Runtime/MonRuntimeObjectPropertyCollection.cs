/*
 * Keyed collection of runtime object properties looked up by Name, so adding a second property
 * with an existing Name throws ArgumentException.
 */
using System.Collections.ObjectModel;

namespace Briretec.Mos.Core.Runtime
{
    public sealed class MonRuntimeObjectPropertyCollection : KeyedCollection<string, MonRuntimeObjectProperty>
    {
        protected override string GetKeyForItem(MonRuntimeObjectProperty item)
        {
            return item.Name;
        }
    }
}
