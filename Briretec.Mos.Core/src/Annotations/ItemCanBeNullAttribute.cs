using System;

namespace Briretec.Mos.Core.Annotations
{
	/// <summary>Indicates that the items of the marked collection, iterator or task result could be <c>null</c>.</summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
					AttributeTargets.Field | AttributeTargets.Delegate)]
	public sealed class ItemCanBeNullAttribute : Attribute
	{
	}
}
