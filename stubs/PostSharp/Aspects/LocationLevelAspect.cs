// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using PostSharp.Reflection;

namespace PostSharp.Aspects
{
	/// <summary>Base class of aspects applied to fields and properties.</summary>
	public abstract class LocationLevelAspect : Aspect
	{
		public virtual bool CompileTimeValidate(LocationInfo locationInfo)
		{
			return true;
		}

		public virtual void RuntimeInitialize(LocationInfo locationInfo)
		{
		}
	}
}
