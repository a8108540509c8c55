/*
 * Ordinal string set with value equality: two collections are equal when they hold the same keys
 * in any order. The hash is computed from the contents, with 37 for an empty set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Common.Utils;

namespace Briretec.Mos.Stores.Runtime.Common
{
	public sealed class MonTagsetKeyCollection : HashSet<string>
	{
		public MonTagsetKeyCollection() : base(StringComparer.Ordinal)
		{
		}

		public override bool Equals(object obj)
		{
			return obj is MonTagsetKeyCollection other && Equals(other);
		}

		public override int GetHashCode()
		{
			if (Count == 0)
				return 37;
			return BriretecUtils.GetCustomHashCode(this);
		}

		public bool Equals(MonTagsetKeyCollection other)
		{
			if (other is null)
				return false;

			if (Count != other.Count)
				return false;

			// Equal counts plus no key of this set missing from the other means both sets hold the
			// same keys.
			return Count == other.Count && (!this.Except(other)
			                                     .Any());
		}

		public static bool operator ==(MonTagsetKeyCollection a, MonTagsetKeyCollection b)
		{
			// When either side is null, the static object Equals returns true only if both sides
			// are null.
			if (a is null || b is null)
				return Equals(a, b);
			return a.Equals(b);
		}

		public static bool operator !=(MonTagsetKeyCollection a, MonTagsetKeyCollection b)
		{
			if (a is null || b is null)
				return !Equals(a, b);
			return !a.Equals(b);
		}
	}
}
