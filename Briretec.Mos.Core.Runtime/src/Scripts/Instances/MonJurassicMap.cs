using System.Collections.Generic;
using System.Linq;
using Jurassic;
using Jurassic.Library;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    /// Represents a js `Map` function, which allows a key to be used to store a value.
    /// A key-value pair must be represented by type inheriting <see cref="MonJurassicPair{TKey,TValue}"/>.
    /// </summary>
    public abstract class MonJurassicMap<TPair, TKey, TValue> : MonJurassicObjectInstance
        where TPair : MonJurassicPair<TKey, TValue>
    {
        /// <summary>
        /// Creates pair instance.
        /// </summary>
        /// <param name="key">The key of the pair.</param>
        /// <param name="value">The value of the pair.</param>
        /// <returns>The created pair instance.</returns>
        protected abstract TPair CreatePair(TKey key, TValue value);

        /// <summary>
        /// Sets a key/value pair in some datastore.
        /// </summary>
        /// <param name="key">The key to set.</param>
        /// <param name="value">The value to set.</param>
        protected abstract void UnderlyingSet(TKey key, TValue value);

        /// <summary>
        /// Deletes key/value pair in some datastore.
        /// </summary>
        /// <param name="key">The key to delete.</param>
        /// <returns>True if deleted; false otherwise.</returns>
        protected abstract bool UnderlyingDelete(TKey key);

        /// <summary>
        /// Clears all key/value pairs in some datastore.
        /// </summary>
        protected abstract void UnderlyingClear();

        /// <summary>
        /// Gets a value using a key.
        /// </summary>
        /// <param name="key">The key used to find value.</param>
        /// <param name="value">See name/type.</param>
        /// <returns>True if value was found; false otherwise.</returns>
        protected abstract bool UnderlyingGet(TKey key, out TValue value);

        /// <summary>
        /// Determines whether a key exists in some datastore.
        /// </summary>
        /// <param name="key">The key to find.</param>
        /// <returns>True if key exists; false otherwise.</returns>
        protected abstract bool UnderlyingHas(TKey key);

        /// <summary>
        /// Gets all key/value pairs.
        /// </summary>
        /// <returns>All key/value paris.</returns>
        public abstract KeyValuePair<TKey, TValue>[] UnderlyingPairs();

        /// <summary>
        /// Gets total key/value pairs in datastore.
        /// </summary>
        protected abstract int UnderlyingSize { get; }

        /// <summary>
        /// Initialize new instance.
        /// </summary>
        /// <param name="engine">The Jurassic script engine.</param>
        protected MonJurassicMap(ScriptEngine engine) : base(engine)
        {
            // Configure the functions and fields
            PopulateFunctions(typeof(MonJurassicMap<TPair, TKey, TValue>));
            // Registers set, get, has, delete, clear, pairs and size, so every map subclass
            // exposes the same Map-like API.
            PopulateFields(typeof(MonJurassicMap<TPair, TKey, TValue>));
        }

        /// <summary>
        /// Attempt to gets a value base upon the key (not property).
        /// </summary>
        protected override object GetMissingPropertyValue(object key)
        {
            // Lets scripts read map.someKey as well as map.get("someKey"); real properties take
            // precedence, since this runs only when the property is missing.
            if (key is TKey k)
            {
                // Keys of a different type, or missing keys, fall through to the normal
                // missing-property result.
                if (UnderlyingGet(k, out var value))
                {
                    return value;
                }
            }

            return base.GetMissingPropertyValue(key);
        }

        /// <summary>
        /// Adds or modifies the value of a key-value pair in the Map.
        /// </summary>
        [JSFunction(Name = "set")]
        public void Set(TKey key, TValue value)
        {
            // Writes straight through to the backing store; there is no local cache to invalidate.
            UnderlyingSet(key, value);
        }

        /// <summary>
        /// Removes a key-value pair from the Map.
        /// </summary>
        [JSFunction(Name = "delete")]
        public bool Delete(TKey key)
        {
            // The result depends on the subclass: input arguments always return false and output
            // arguments always return true.
            return UnderlyingDelete(key);
        }

        /// <summary>
        /// Removes all key-value pair from the Map.
        /// </summary>
        [JSFunction(Name = "clear")]
        public void Clear()
        {
            // Whether anything is removed depends on the subclass; argument maps make this a
            // no-op.
            UnderlyingClear();
        }

        /// <summary>
        /// Returns the value of a key-value pair in the Map.
        /// </summary>
        [JSFunction(Name = "get")]
        public TValue Get(TKey key)
        {
            // A missing key returns default, null for reference types, rather than throwing.
            return UnderlyingGet(key, out var value) ? value : default;
        }

        /// <summary>
        /// Returns an indication whether a key is in the Map.
        /// </summary>
        [JSFunction(Name = "has")]
        public bool Has(TKey key)
        {
            return UnderlyingHas(key);
        }

        /// <summary>
        /// Returns an array that contains all key-value pairs in the Map.
        /// </summary>
        [JSFunction(Name = "pairs")]
        public ArrayInstance Pairs()
        {
            // Each call builds new pair objects from a fresh snapshot of the store.
            return MonJurassicUtils.ToJSArray(Engine, UnderlyingPairs().Select(x => CreatePair(x.Key, x.Value))
                .ToArray());
        }

        /// <summary>
        /// Gets total number of key-value pairs.
        /// </summary>
        [JSProperty(Name = "size")]
        public int Size => UnderlyingSize;
    }
}
