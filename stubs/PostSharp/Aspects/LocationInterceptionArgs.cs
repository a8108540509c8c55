// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using PostSharp.Reflection;

namespace PostSharp.Aspects
{
	/// <summary>Arguments of the advices of a <see cref="LocationInterceptionAspect"/>.</summary>
	public class LocationInterceptionArgs : AdviceArgs
	{
		public LocationInterceptionArgs(object instance, ILocationBinding binding, object value) : base(instance)
		{
			Binding = binding;
			Value = value;
		}

		public ILocationBinding Binding { get; }

		public LocationInfo Location => Binding.LocationInfo;

		public Arguments Index { get; set; } = Arguments.Empty;

		/// <summary>The value read, or the value about to be written.</summary>
		public object Value { get; set; }

		/// <summary>Reads the location as it is now, without changing <see cref="Value"/>.</summary>
		public object GetCurrentValue()
		{
			var instance = Instance;
			return Binding.GetValue(ref instance, Index);
		}

		/// <summary>Writes the given value to the location.</summary>
		public void SetNewValue(object value)
		{
			var instance = Instance;
			Binding.SetValue(ref instance, Index, value);
			Instance = instance;
		}
	}
}
