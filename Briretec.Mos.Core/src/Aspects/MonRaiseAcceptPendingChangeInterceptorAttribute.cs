using System;

namespace Briretec.Mos.Core.Aspects
{
	/// <summary>
	/// Marks the method of a tracked object that asks the subscribers of PendingChange whether a property change is accepted.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public sealed class MonRaiseAcceptPendingChangeInterceptorAttribute : Attribute
	{
	}
}
