// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

namespace PostSharp.Aspects.Serialization
{
	/// <summary>Base class of the serializers that keep aspects between build and run time.</summary>
	public abstract class AspectSerializer
	{
	}
}
