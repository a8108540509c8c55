using System;
using System.Collections;
using System.Collections.Generic;

namespace Briretec.Mos.Core.Utils
{
	/// <summary>
	/// Arrays are ordered first by length, then element by element. A null or non-array value sorts
	/// before any array.
	/// </summary>
	public class MonArrayComparer<TArray> : Comparer<TArray>
	{
		public override int Compare(TArray x, TArray y)
		{
			Array ax = x as Array;
			Array ay = y as Array;

			if (ax == null && ay == null)
			{
				return 0;
			}

			if (ax == null)
			{
				return -1;
			}

			if (ay == null)
			{
				return 1;
			}

			if (ax.Length < ay.Length)
			{
				return -1;
			}

			if (ax.Length > ay.Length)
			{
				return 1;
			}

			if (ax.Length == 0)
			{
				return 0;
			}

			for (int i = 0; i < ax.Length; i++)
			{
				IComparable cx = (IComparable)ax.GetValue(i);
				IComparable cy = (IComparable)ay.GetValue(i);

				// A null element on the left sorts first unless the right is null too. A null on the right is passed to
				// CompareTo, and an element that is not IComparable throws InvalidCastException.
				if (cx == null && cy == null)
				{
					continue;
				}

				if (cx == null)
				{
					return -1;
				}

				int compareResult = cx.CompareTo(cy);

				if (compareResult != 0)
				{
					return compareResult;
				}
			}

			return 0;
		}
	}
}
