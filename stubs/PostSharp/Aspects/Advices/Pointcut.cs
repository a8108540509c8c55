// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using System;

namespace PostSharp.Aspects.Advices
{
	/// <summary>Base class of the attributes that select the targets of an advice.</summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false)]
	public abstract class Pointcut : Attribute
	{
	}
}
