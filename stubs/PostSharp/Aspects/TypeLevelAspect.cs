// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using System;

namespace PostSharp.Aspects
{
	/// <summary>Base class of aspects applied to types.</summary>
	public abstract class TypeLevelAspect : Aspect
	{
		public virtual bool CompileTimeValidate(Type type)
		{
			return true;
		}

		public virtual void CompileTimeInitialize(Type type, AspectInfo aspectInfo)
		{
		}
	}
}
