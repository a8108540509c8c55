// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using System;
using System.Reflection;

namespace PostSharp.Aspects
{
	/// <summary>Arguments of the advices of an <see cref="OnMethodBoundaryAspect"/>.</summary>
	public class MethodExecutionArgs : AdviceArgs
	{
		public MethodExecutionArgs(object instance, Arguments arguments) : base(instance)
		{
			Arguments = arguments ?? Arguments.Empty;
		}

		public MethodBase Method { get; set; }

		public Arguments Arguments { get; }

		/// <summary>The exception thrown by the method, in OnExit.</summary>
		public Exception Exception { get; set; }

		/// <summary>A value the advices of one call hand from OnEntry to OnExit.</summary>
		public object MethodExecutionTag { get; set; }
	}
}
