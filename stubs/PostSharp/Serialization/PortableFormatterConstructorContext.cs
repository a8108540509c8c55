// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

namespace PostSharp.Serialization
{
	/// <summary>Given to the constructor a deserialized object is created with.</summary>
	public sealed class PortableFormatterConstructorContext
	{
	}
}
