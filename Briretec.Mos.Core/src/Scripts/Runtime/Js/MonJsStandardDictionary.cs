/*
 * Adapts MonJsDictionaryBase to a plain IDictionary, where UnderlyingSet replaces the value of an
 * existing key and adds a new key otherwise.
 */
using System;
using System.Collections.Generic;

namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
	public abstract class MonJsStandardDictionary<TUnderlying, TKey, TValue> : MonJsDictionaryBase<TUnderlying, TKey, TValue> where TUnderlying : IDictionary<TKey, TValue>
	{
		protected MonJsStandardDictionary(TUnderlying underlying) 
			: base(underlying)
		{
		}

		protected override void UnderlyingSet(TKey key, TValue value)
		{
			if (JsReadOnly)
				throw new NotSupportedException();

			// Checking first avoids the exception that Add throws on a duplicate key.
			if (Underlying.ContainsKey(key))
				Underlying[key] = value;
			else
				Underlying.Add(key, value);
		}
	}
}
