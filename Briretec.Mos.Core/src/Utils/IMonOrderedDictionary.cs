/*
 * A read-only dictionary that also returns keys and values by position index.
 */
using System.Collections.Generic;

namespace Briretec.Mos.Core.Utils
{
    public interface IMonOrderedDictionary<TKey, TValue> :
        IReadOnlyDictionary<TKey, TValue>
    {
        TKey GetKeyByIndex(int index);

        TValue GetValueByIndex(int index);
    }
}
