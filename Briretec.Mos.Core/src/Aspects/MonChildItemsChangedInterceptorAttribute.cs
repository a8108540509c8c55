using System;

namespace Briretec.Mos.Core.Aspects
{
	/// <summary>
	/// Marks the method of a tracked object that handles a change of its child items, before the subscribers of ChildItemsChanged are told.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public sealed class MonChildItemsChangedInterceptorAttribute : Attribute
	{
	}
}
