// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using System;
using System.Reflection;

namespace PostSharp.Reflection
{
	/// <summary>
	/// A field or a property, seen as one location; the program binds locations to properties only
	/// (MonPropertyLocationBinding), so every location here is a property.
	/// </summary>
	public sealed class LocationInfo
	{
		public LocationInfo(PropertyInfo propertyInfo)
		{
			PropertyInfo = propertyInfo ?? throw new ArgumentNullException(nameof(propertyInfo));
		}

		public LocationKind LocationKind => LocationKind.Property;

		public FieldInfo FieldInfo => null;

		public PropertyInfo PropertyInfo { get; }

		public string Name => PropertyInfo.Name;

		public Type DeclaringType => PropertyInfo.DeclaringType;

		public Type LocationType => PropertyInfo.PropertyType;

		public bool IsStatic => (PropertyInfo.GetGetMethod(true) ?? PropertyInfo.GetSetMethod(true)).IsStatic;
	}
}
