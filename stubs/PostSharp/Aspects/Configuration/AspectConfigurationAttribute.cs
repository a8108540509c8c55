// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using System;

namespace PostSharp.Aspects.Configuration
{
	/// <summary>Configures an aspect class.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = false)]
	public abstract class AspectConfigurationAttribute : Attribute
	{
	}
}
