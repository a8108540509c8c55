using System;

namespace Briretec.Mos.Core.Aspects
{
	/// <summary>
	/// Marks the setter of the ID of a tracked object, which tells the path observers about the change.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public sealed class MonSetIDInterceptorAttribute : Attribute
	{
	}
}
