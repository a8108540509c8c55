// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using PostSharp.Reflection;

namespace PostSharp.Aspects
{
	/// <summary>Access to the underlying field or property of an intercepted location.</summary>
	public interface ILocationBinding
	{
		LocationInfo LocationInfo { get; }

		object GetValue(ref object instance, Arguments index);

		void SetValue(ref object instance, Arguments index, object value);
	}
}
