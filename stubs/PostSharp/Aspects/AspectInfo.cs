// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

namespace PostSharp.Aspects
{
	/// <summary>Information given to an aspect when it is initialized for its target.</summary>
	public class AspectInfo
	{
	}
}
