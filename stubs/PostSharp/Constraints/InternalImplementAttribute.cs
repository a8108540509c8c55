// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using System;

namespace PostSharp.Constraints
{
	/// <summary>The marked interface may be implemented only inside its own assembly.</summary>
	[AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, AllowMultiple = false)]
	public sealed class InternalImplementAttribute : Attribute
	{
	}
}
