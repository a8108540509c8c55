// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

namespace PostSharp.Aspects
{
	/// <summary>Type-level aspect of which each instance of the target type holds its own copy.</summary>
	public abstract class InstanceLevelAspect : TypeLevelAspect
	{
		/// <summary>The object this copy of the aspect belongs to.</summary>
		public object Instance { get; set; }
	}
}
