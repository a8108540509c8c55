using System;

namespace Briretec.Mos.Core.Aspects
{
	/// <summary>
	/// Marks a class, or a field or property of it, as part of the tracked state of its instances.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class MonInstanceAttribute : Attribute
	{
	}
}
