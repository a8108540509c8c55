// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

namespace PostSharp.Aspects
{
	/// <summary>Aspect whose advices run before and after the body of a method.</summary>
	public abstract class OnMethodBoundaryAspect : MethodLevelAspect
	{
		public virtual void OnEntry(MethodExecutionArgs args)
		{
		}

		public virtual void OnExit(MethodExecutionArgs args)
		{
		}
	}
}
