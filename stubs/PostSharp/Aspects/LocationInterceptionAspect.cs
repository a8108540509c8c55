// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

namespace PostSharp.Aspects
{
	/// <summary>Aspect that intercepts reading and writing a field or property.</summary>
	public abstract class LocationInterceptionAspect : LocationLevelAspect
	{
		public abstract void OnSetValue(LocationInterceptionArgs args);
	}
}
