// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using PostSharp.Extensibility;

namespace PostSharp.Patterns.Diagnostics
{
	/// <summary>Asks for the marked elements to be traced.</summary>
	public sealed class LogAttribute : MulticastAttribute
	{
	}
}
