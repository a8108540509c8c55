using System;

namespace Briretec.Mos.Core.Annotations
{
	/// <summary>
	/// Indicates that the value of the marked element could never be <c>null</c>.
	/// </summary>
	[AttributeUsage(
		AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
		AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.GenericParameter |
		AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Class)]
	public sealed class NotNullAttribute : Attribute
	{
	}
}
