using System;

namespace Briretec.Mos.Core.Aspects
{
	/// <summary>
	/// Marks the method of a tracked object that resets a property that refers to an object which has gone.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public sealed class MonReferenceInterceptorAttribute : Attribute
	{
	}
}
