using System;
using System.Reflection;
using PostSharp.Aspects;
using PostSharp.Reflection;

namespace Briretec.Mos.Core.Aspects
{
	/// <summary>
	/// Binds the advices of a location aspect to a property read and written through reflection,
	/// where the program runs an aspect's advice itself (nothing weaves them).
	/// </summary>
	internal sealed class MonPropertyLocationBinding : ILocationBinding
	{
		private readonly PropertyInfo _property;

		public MonPropertyLocationBinding(PropertyInfo property)
		{
			_property = property ?? throw new ArgumentNullException(nameof(property));
			LocationInfo = new LocationInfo(property);
		}

		public LocationInfo LocationInfo { get; }

		public object GetValue(ref object instance, Arguments index)
		{
			return _property.GetValue(instance);
		}

		public void SetValue(ref object instance, Arguments index, object value)
		{
			_property.SetValue(instance, value);
		}
	}
}
