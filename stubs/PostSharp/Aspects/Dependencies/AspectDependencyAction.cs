// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

namespace PostSharp.Aspects.Dependencies
{
	/// <summary>How one aspect depends on another.</summary>
	public enum AspectDependencyAction
	{
	}
}
