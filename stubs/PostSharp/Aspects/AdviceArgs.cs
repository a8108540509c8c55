// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

namespace PostSharp.Aspects
{
	/// <summary>Arguments given to an advice.</summary>
	public class AdviceArgs
	{
		public AdviceArgs(object instance)
		{
			Instance = instance;
		}

		/// <summary>The object the advice runs on (null for static members).</summary>
		public object Instance { get; set; }
	}
}
