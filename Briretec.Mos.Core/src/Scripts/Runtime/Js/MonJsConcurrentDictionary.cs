/*
 * Adapts MonJsDictionaryBase to a ConcurrentDictionary, writing through AddOrUpdate so that a set
 * on an existing key just replaces its value.
 */
using System;
using System.Collections.Concurrent;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
	public abstract class MonJsConcurrentDictionary<TKey, TValue> : MonJsDictionaryBase<ConcurrentDictionary<TKey, TValue>, TKey, TValue>
	{
		protected MonJsConcurrentDictionary([NotNull] ConcurrentDictionary<TKey, TValue> underlying)
			: base(underlying)
		{
		}

		/// <summary>
		/// Sealed, so every derived concurrent wrapper writes this way.
		/// </summary>
		protected sealed override void UnderlyingSet(TKey key, TValue value)
		{
			if (JsReadOnly)
				throw new NotSupportedException();

			Underlying.AddOrUpdate(key, value, (k, oldValue) => value);
		}
	}
}
