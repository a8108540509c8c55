// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using System;

namespace PostSharp.Extensibility
{
	/// <summary>Tells which elements a multicast attribute may apply to.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public sealed class MulticastAttributeUsageAttribute : Attribute
	{
		public MulticastAttributeUsageAttribute(MulticastTargets validOn)
		{
		}
	}
}
