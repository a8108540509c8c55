// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using System;

namespace PostSharp.Patterns.Model
{
	/// <summary>The marked field or property holds a child of the object in an aggregation.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public sealed class ChildAttribute : Attribute
	{
	}
}
