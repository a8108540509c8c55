/*
 * Declares an attribute that gives a display name to methods, properties, fields and parameters,
 * and an abstract base for validators that check a new value for an instance.
 */
using System;

namespace Briretec.Common.Infrastructure
{
	/// <summary>
	///     Defines display name for service method
	/// </summary>
	[AttributeUsage(
		AttributeTargets.Method
		| AttributeTargets.Property
		| AttributeTargets.Field
		| AttributeTargets.Parameter)]
	public sealed class MonDisplayNameAttribute : Attribute
	{
		public MonDisplayNameAttribute()
		{
		}

		public MonDisplayNameAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; set; } = string.Empty;
	}

	public abstract class ValidatorBase<TValue>
	{
		public abstract void ValidateValue(object instance, TValue newValue);
	}
}
