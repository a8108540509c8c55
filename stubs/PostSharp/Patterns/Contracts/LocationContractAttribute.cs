// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using System;

namespace PostSharp.Patterns.Contracts
{
	/// <summary>Base class of the attributes that check the values of fields, properties and parameters.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = true)]
	public abstract class LocationContractAttribute : Attribute
	{
	}
}
