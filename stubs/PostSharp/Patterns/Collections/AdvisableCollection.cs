// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using System.Collections.ObjectModel;

namespace PostSharp.Patterns.Collections
{
	/// <summary>A collection whose changes aspects may observe.</summary>
	public class AdvisableCollection<T> : Collection<T>
	{
	}
}
