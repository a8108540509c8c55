// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

namespace PostSharp.Aspects
{
	/// <summary>How the intercepted method continues after an advice.</summary>
	public enum FlowBehavior
	{
		Default,
		Continue,
		RethrowException,
		Return,
		ThrowException,
		Yield
	}
}
