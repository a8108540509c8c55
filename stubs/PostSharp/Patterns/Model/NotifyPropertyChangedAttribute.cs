// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using System;

namespace PostSharp.Patterns.Model
{
	/// <summary>Asks for INotifyPropertyChanged to be implemented on the marked class.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class NotifyPropertyChangedAttribute : Attribute
	{
	}
}
