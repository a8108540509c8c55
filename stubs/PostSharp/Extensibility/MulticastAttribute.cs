// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using System;

namespace PostSharp.Extensibility
{
	/// <summary>Base of attributes that apply themselves to many elements.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
	public abstract class MulticastAttribute : Attribute
	{
	}
}
