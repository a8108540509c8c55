// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using PostSharp.Extensibility;

namespace PostSharp.Aspects
{
	/// <summary>Base class of all aspects.</summary>
	public abstract class Aspect : MulticastAttribute
	{
	}
}
