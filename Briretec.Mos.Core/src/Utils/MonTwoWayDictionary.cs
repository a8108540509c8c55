using System;
using System.Collections;
using System.Collections.Generic;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// A one-to-one map that is looked up from either side.
    /// </summary>
    public class MonTwoWayDictionary<TFirst, TSecond> : IEnumerable<KeyValuePair<TFirst, TSecond>>
    {
        private readonly Dictionary<TFirst, TSecond> _byFirst = new Dictionary<TFirst, TSecond>();
        private readonly Dictionary<TSecond, TFirst> _bySecond = new Dictionary<TSecond, TFirst>();

        /// <summary>
        /// Adds a pair; either value already present on its side throws.
        /// </summary>
        public void Add(TFirst first, TSecond second)
        {
            if (_byFirst.ContainsKey(first))
                throw new ArgumentException($"The value '{first}' is already added.", nameof(first));
            if (_bySecond.ContainsKey(second))
                throw new ArgumentException($"The value '{second}' is already added.", nameof(second));

            _byFirst.Add(first, second);
            _bySecond.Add(second, first);
        }

        public TSecond GetByFirst(TFirst first)
        {
            return _byFirst[first];
        }

        public TFirst GetBySecond(TSecond second)
        {
            return _bySecond[second];
        }

        public bool TryGetByFirst(TFirst first, out TSecond second)
        {
            return _byFirst.TryGetValue(first, out second);
        }

        public bool ContainsKey(TSecond second)
        {
            return _bySecond.ContainsKey(second);
        }

        public IEnumerator<KeyValuePair<TFirst, TSecond>> GetEnumerator()
        {
            return _byFirst.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
