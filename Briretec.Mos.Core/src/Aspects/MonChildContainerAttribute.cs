using System;

namespace Briretec.Mos.Core.Aspects
{
	/// <summary>
	/// Marks a property whose value holds child objects
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class MonChildContainerAttribute : Attribute
	{
	}
}
