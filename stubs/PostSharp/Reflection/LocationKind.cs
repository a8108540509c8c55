// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

namespace PostSharp.Reflection
{
	/// <summary>Kind of a location (field or property).</summary>
	public enum LocationKind
	{
		Field,
		Property
	}
}
