// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using System;
using System.Reflection;

namespace PostSharp.Reflection
{
	/// <summary>A field or a property, seen as one location.</summary>
	public sealed class LocationInfo
	{
		public LocationInfo(FieldInfo fieldInfo)
		{
			FieldInfo = fieldInfo ?? throw new ArgumentNullException(nameof(fieldInfo));
			LocationKind = LocationKind.Field;
		}

		public LocationInfo(PropertyInfo propertyInfo)
		{
			PropertyInfo = propertyInfo ?? throw new ArgumentNullException(nameof(propertyInfo));
			LocationKind = LocationKind.Property;
		}

		public LocationKind LocationKind { get; }

		public FieldInfo FieldInfo { get; }

		public PropertyInfo PropertyInfo { get; }

		public MemberInfo MemberInfo => (MemberInfo)FieldInfo ?? PropertyInfo;

		public string Name => MemberInfo.Name;

		public Type DeclaringType => MemberInfo.DeclaringType;

		public Type LocationType => FieldInfo != null ? FieldInfo.FieldType : PropertyInfo.PropertyType;

		public bool IsStatic => FieldInfo != null
			? FieldInfo.IsStatic
			: (PropertyInfo.GetGetMethod(true) ?? PropertyInfo.GetSetMethod(true)).IsStatic;
	}
}
