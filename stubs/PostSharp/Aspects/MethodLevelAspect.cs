// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using System.Reflection;

namespace PostSharp.Aspects
{
	/// <summary>Base class of aspects applied to methods.</summary>
	public abstract class MethodLevelAspect : Aspect
	{
		public virtual bool CompileTimeValidate(MethodBase method)
		{
			return true;
		}

		public virtual void RuntimeInitialize(MethodBase method)
		{
		}
	}
}
