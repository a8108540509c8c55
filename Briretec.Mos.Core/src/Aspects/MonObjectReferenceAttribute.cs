using System;

namespace Briretec.Mos.Core.Aspects
{
	/// <summary>
	/// A marker for the reference property.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class MonObjectReferenceAttribute : Attribute
	{
	}
}
