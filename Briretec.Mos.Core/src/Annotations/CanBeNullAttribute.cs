using System;

namespace Briretec.Mos.Core.Annotations
{
	/// <summary>
	/// Indicates that the value of the marked element could be <c>null</c> sometimes,
	/// so the check for <c>null</c> is necessary.
	/// </summary>
	[AttributeUsage(
		AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
		AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.GenericParameter |
		AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Class)]
	public sealed class CanBeNullAttribute : Attribute
	{
	}
}
