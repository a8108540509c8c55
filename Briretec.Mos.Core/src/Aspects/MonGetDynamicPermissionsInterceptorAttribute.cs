using System;

namespace Briretec.Mos.Core.Aspects
{
	/// <summary>
	/// Marks the method of a tracked object that adds the permissions a member needs when they depend on the object.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public sealed class MonGetDynamicPermissionsInterceptorAttribute : Attribute
	{
	}
}
