using System;

namespace Briretec.Mos.Core.Aspects
{
	/// <summary>
	/// Marks the method of a tracked object that sees a property change before the subscribers of PropertyChanged.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public sealed class MonPropertyChangedInterceptorAttribute : Attribute
	{
	}
}
