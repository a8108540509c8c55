/*
 * Represents the consecutive integers from StartIndex to StartIndex plus Count minus one as a
 * read-only list, computing each element instead of storing it. Mutating members throw
 * NotSupportedException, Take and Skip return sub-ranges, and Enumerate maps the indices onto a
 * caller's list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

// ReSharper disable IdentifierTypo

// ReSharper disable CheckNamespace

namespace Briretec.Common.Utils
	// ReSharper restore CheckNamespace
{
	public class MonRange : IList<int>, IReadOnlyList<int>
	{
		/// <summary>
		/// Starts before the first element at -1 and reads values through the range indexer, so
		/// reading Current before MoveNext or after Reset throws ArgumentOutOfRangeException.
		/// </summary>
		private class MonRangeEnumerator : IEnumerator<int>
		{
			private int _current;

			private readonly MonRange _range;

			public MonRangeEnumerator(MonRange range)
			{
				_current = -1;
				_range = range;
			}

			public void Dispose()
			{
				_current = -1;
			}

			public bool MoveNext()
			{
				var next = _current + 1;
				if (next >= 0 && next < _range.Count)
				{
					_current = next;
					return true;
				}
				return false;
			}

			public void Reset()
			{
				_current = -1;
			}

			public int Current => _range[_current];

			object IEnumerator.Current => Current;
		}

		public MonRange(int startIndex, int count)
		{
			if (startIndex < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(startIndex));
			}

			if (count < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(count));
			}
			StartIndex = startIndex;
			Count = count;
		}

		public void Add(int item)
		{
			throw new NotSupportedException();
		}

		public void Clear()
		{
			throw new NotSupportedException();
		}

		public bool Remove(int item)
		{
			throw new NotSupportedException();
		}

		public void Insert(int index, int item)
		{
			throw new NotSupportedException();
		}

		public void RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		public bool Contains(int item)
		{
			// The check is half-open: Range(3, 4) holds 3 to 6, so 7 gives false.
			return item >= StartIndex && item < StartIndex + Count;
		}

		public void CopyTo(int[] array, int arrayIndex)
		{
			for (var i = 0; i < Count; i++)
			{
				array[arrayIndex++] = StartIndex + i;
			}
		}

		public bool IsReadOnly => true;

		public int IndexOf(int item)
		{
			if (!Contains(item))
			{
				return -1;
			}
			// For Range(3, 4), IndexOf(5) returns 5 - 3 = 2.
			return item - StartIndex;
		}

		public int this[int index]
		{
			get
			{
				if (index < 0)
				{
					throw new ArgumentOutOfRangeException(nameof(index));
				}
				if (index >= Count)
				{
					throw new ArgumentOutOfRangeException(nameof(index));
				}

				return StartIndex + index;
			}
			set => throw new NotSupportedException();
		}

		public IEnumerator<int> GetEnumerator()
		{
			return new MonRangeEnumerator(this);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override string ToString()
		{
			return $"Index: {StartIndex}, Count: {Count}";
		}

		/// <summary>
		/// Range(3, 4).Take(2) yields 3 and 4. A count of zero gives an empty range starting at 0,
		/// not at StartIndex, and a count at or above Count returns this same instance.
		/// </summary>
		public MonRange Take(int count)
		{
			Debug.Assert(count >= 0);
			if (count <= 0)
			{
				return new MonRange(0, 0);
			}
			if (count >= Count)
			{
				return this;
			}
			return new MonRange(StartIndex, count);
		}

		public MonRange Skip(int count)
		{
			Debug.Assert(count >= 0);
			if (count <= 0)
			{
				return this;
			}
			if (count >= Count)
			{
				return new MonRange(0, 0);
			}
			// For Range(3, 4).Skip(1), rest is 3, giving 4, 5 and 6.
			var rest = Count - count;
			return new MonRange(StartIndex + count, rest);
		}

		public static MonRange Range(int start, int count)
		{
			return new MonRange(start, count);
		}

		/// <summary>
		/// The list is read lazily, only as the result is enumerated, so an index beyond the list
		/// fails at that point.
		/// </summary>
		public IEnumerable<T> Enumerate<T>(IList<T> list)
		{
			foreach (var i in this)
			{
				yield return list[i];
			}
		}

		public bool IsEmpty => Count == 0;

		public int StartIndex { get; }

		public int Count { get; }
	}
}
