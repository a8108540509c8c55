// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

namespace PostSharp.Aspects.Advices
{
	/// <summary>The marked method runs before the body of the methods the pointcut selects.</summary>
	public sealed class OnMethodEntryAdvice : Advice
	{
	}
}
