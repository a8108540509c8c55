/*
 * Identifier with one shared instance. Any two MonSingleId values are equal and hash alike, from
 * the type's hash, so they act as one key. Ordering throws NotSupportedException, and the ID
 * cannot change.
 */
namespace Briretec.Mos.Core.ObjectModel
{
	using System;
	using System.Diagnostics.CodeAnalysis;

	using Briretec.Mos.Core.Metadata;
	using Briretec.Mos.Core.Transactions;

	public sealed class MonSingleId : MonIdBase
	{
		public const string AS_TEXT = "1";

		public static readonly MonSingleId Id = new MonSingleId();

		protected override bool EqualsCore(MonIdBase other)
		{
			return (other as MonSingleId) != null;
		}

		protected override int GetHashCodeCore()
		{
			return typeof(MonSingleId).GetHashCode();
		}

		public override bool CanBeChanged { get { return false; } }

		protected override int CompareToCore(MonIdBase other)
		{
			throw new NotSupportedException();
		}

		public override string ToString()
		{
			return "__SINGLE__";
		}
	}
}
