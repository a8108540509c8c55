/*
 * Generic script-facing wrapper over any IDictionary, exposing get, set, delete, clear, has, pairs
 * and size. Every mutating member first checks JsReadOnly and throws NotSupportedException, and
 * writes go through the subclass's UnderlyingSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
	public abstract class MonJsDictionaryBase<TUnderlying, TKey, TValue> : MonJsObject where TUnderlying : IDictionary<TKey, TValue>
	{
		protected abstract void UnderlyingSet(TKey key, TValue value);

		protected abstract bool JsReadOnly { get; }

		protected MonJsDictionaryBase(TUnderlying underlying)
		{
			Underlying = underlying;
		}

		[MonJsIgnoreMember]
		public TUnderlying Underlying { get; private set; }

		[MonJsIgnoreMember]
		public void SetUnderlying(TUnderlying underlying)
		{
			Underlying = underlying;
		}

		public TValue this[TKey key]
		{
			// A missing key yields default(TValue), which is null for reference types, instead of
			// throwing; Get behaves the same way.
			get => Underlying.TryGetValue(key, out TValue value) ? value : default;
			set
			{
				if (JsReadOnly)
					throw new NotSupportedException();

				UnderlyingSet(key, value);
			}
		}

		public void Set(TKey key, TValue value)
		{
			if (JsReadOnly)
				throw new NotSupportedException();

			UnderlyingSet(key, value);
		}

		public bool Delete(TKey key)
		{
			if (JsReadOnly)
				throw new NotSupportedException();

			// Returns false when the key was absent.
			return Underlying.Remove(key);
		}

		public void Clear()
		{
			if (JsReadOnly)
				throw new NotSupportedException();

			Underlying.Clear();
		}

		public TValue Get(TKey key) => Underlying.TryGetValue(key, out TValue value) ? value : default;

		public bool Has(TKey key) => Underlying.ContainsKey(key);

		/// <summary>
		/// Copies the current entries into a new array, so the result does not follow later
		/// changes.
		/// </summary>
		public KeyValuePair<TKey, TValue>[] Pairs() => Underlying.ToArray();

		public int Size => Underlying.Count;
	}
}
