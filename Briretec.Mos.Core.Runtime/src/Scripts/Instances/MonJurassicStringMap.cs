/*
 * Backs a script-facing map of string keys to string values with a private Dictionary. It supplies
 * the storage overrides the MonJurassicMap base declares: set, delete, clear, lookup, membership,
 * size and pair listing.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Jurassic;

#endregion

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    public sealed class MonJurassicStringMap : MonJurassicMap<MonJurassicStringPair, string, string>
    {
        private readonly Dictionary<string, string> _underlying = new();

        public MonJurassicStringMap(ScriptEngine engine) : base(engine)
        {
        }

        protected override MonJurassicStringPair CreatePair(string key, string value)
        {
            // Each pair is built on this map's own script engine.
            return new MonJurassicStringPair(Engine, key, value);
        }

        protected override void UnderlyingSet(string key, string value)
        {
            // Adding first and overwriting on failure gives upsert semantics: an existing key
            // keeps its slot and only its value changes.
            if (!_underlying.TryAdd(key, value))
            {
                _underlying[key] = value;
            }
        }

        protected override bool UnderlyingDelete(string key)
        {
            return _underlying.Remove(key);
        }

        protected override void UnderlyingClear()
        {
            _underlying.Clear();
        }

        protected override bool UnderlyingGet(string key, out string value)
        {
            return _underlying.TryGetValue(key, out value);
        }

        protected override bool UnderlyingHas(string key)
        {
            return _underlying.ContainsKey(key);
        }

        public override KeyValuePair<string, string>[] UnderlyingPairs()
        {
            // Returns a copied snapshot, so later changes to the map do not affect an array a
            // caller is already iterating.
            return _underlying.ToArray();
        }


        protected override int UnderlyingSize => _underlying.Count;
    }
}
