// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using System;

namespace PostSharp.Patterns.Threading
{
	/// <summary>Marks a class whose instances must not be used by two threads at once.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public sealed class ThreadUnsafeAttribute : Attribute
	{
	}
}
