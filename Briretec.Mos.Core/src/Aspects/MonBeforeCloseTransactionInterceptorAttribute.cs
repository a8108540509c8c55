using System;

namespace Briretec.Mos.Core.Aspects
{
	/// <summary>
	/// Marks the method of a tracked object that runs before a transaction opened by one of its members is closed.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public sealed class MonBeforeCloseTransactionInterceptorAttribute : Attribute
	{
	}
}
