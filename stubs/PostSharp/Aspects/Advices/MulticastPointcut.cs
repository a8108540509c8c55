// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

namespace PostSharp.Aspects.Advices
{
	/// <summary>Selects the targets of an advice by name.</summary>
	public sealed class MulticastPointcut : Pointcut
	{
		public string MemberName { get; set; }
	}
}
