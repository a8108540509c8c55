using System;

namespace Briretec.Mos.Core.Transactions
{
	/// <summary>
	/// Marks a class whose changes are made in transactions.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public sealed class MonTransactionalAttribute : Attribute
	{
	}
}
