using System;

namespace Briretec.Mos.Core.Aspects
{
	/// <summary>
	/// Marks the method of a tracked object that runs after a transaction has been opened by one of its members.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public sealed class MonAfterOpenTransactionInterceptorAttribute : Attribute
	{
	}
}
