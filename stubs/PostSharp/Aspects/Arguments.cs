// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using System;

namespace PostSharp.Aspects
{
	/// <summary>The arguments of an intercepted method call.</summary>
	public class Arguments
	{
		private readonly object[] _values;

		public static readonly Arguments Empty = new Arguments(Array.Empty<object>());

		public Arguments(params object[] values)
		{
			_values = values ?? Array.Empty<object>();
		}

		public int Count => _values.Length;

		public object this[int index] => _values[index];

		public object GetArgument(int index)
		{
			return _values[index];
		}
	}
}
