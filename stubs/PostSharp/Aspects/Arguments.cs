// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using System;
using System.Collections;
using System.Collections.Generic;

namespace PostSharp.Aspects
{
	/// <summary>The arguments of an intercepted method call.</summary>
	public class Arguments : IList<object>
	{
		private readonly object[] _values;

		public static readonly Arguments Empty = new Arguments(Array.Empty<object>());

		public Arguments(params object[] values)
		{
			_values = values ?? Array.Empty<object>();
		}

		public int Count => _values.Length;

		public bool IsReadOnly => false;

		public object this[int index]
		{
			get => _values[index];
			set => _values[index] = value;
		}

		public object GetArgument(int index)
		{
			return _values[index];
		}

		public void SetArgument(int index, object value)
		{
			_values[index] = value;
		}

		public object[] ToArray()
		{
			return (object[])_values.Clone();
		}

		public int IndexOf(object item) => Array.IndexOf(_values, item);

		public bool Contains(object item) => IndexOf(item) >= 0;

		public void CopyTo(object[] array, int arrayIndex) => _values.CopyTo(array, arrayIndex);

		public IEnumerator<object> GetEnumerator() => ((IEnumerable<object>)_values).GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		void IList<object>.Insert(int index, object item) => throw new NotSupportedException();

		void IList<object>.RemoveAt(int index) => throw new NotSupportedException();

		void ICollection<object>.Add(object item) => throw new NotSupportedException();

		void ICollection<object>.Clear() => throw new NotSupportedException();

		bool ICollection<object>.Remove(object item) => throw new NotSupportedException();
	}
}
