using System;

namespace Briretec.Mos.Core.Annotations
{
	/// <summary>
	/// Marks a publicly available API that should not be removed and so is treated as used.
	/// </summary>
	[MeansImplicitUse(ImplicitUseTargetFlags.WithMembers)]
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public sealed class PublicAPIAttribute : Attribute
	{
		public PublicAPIAttribute()
		{
		}

		public PublicAPIAttribute([NotNull] string comment)
		{
			Comment = comment;
		}

		[CanBeNull] public string Comment { get; }
	}
}
