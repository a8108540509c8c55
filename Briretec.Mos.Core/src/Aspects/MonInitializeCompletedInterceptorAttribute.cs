using System;

namespace Briretec.Mos.Core.Aspects
{
	/// <summary>
	/// Marks the method of a tracked object that runs once the object has been constructed or loaded.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public sealed class MonInitializeCompletedInterceptorAttribute : Attribute
	{
	}
}
