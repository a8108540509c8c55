// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

namespace PostSharp.Aspects
{
	/// <summary>Depth of a constructor in a chain of constructors of one instance.</summary>
	public struct ConstructorDepth
	{
		private readonly int _value;

		public ConstructorDepth(int value)
		{
			_value = value;
		}

		public static readonly ConstructorDepth Zero = new ConstructorDepth(0);

		public ConstructorDepth Increment()
		{
			return new ConstructorDepth(_value + 1);
		}

		public bool IsZero => _value == 0;

		public override string ToString()
		{
			return _value.ToString();
		}
	}
}
