using System;

namespace Briretec.Mos.Core.Runtime.Annotations
{
    /// <summary>
	/// Specify what is considered to be used implicitly when marked
	/// with <see cref="ImplicitUseKindFlags"/>.
	/// </summary>
	[Flags]
	public enum ImplicitUseTargetFlags
	{
		/// <summary>
		/// Marks only the entity itself as used, not its members.
		/// </summary>
		Default = Itself,
		Itself = 1,
		/// <summary>Members of entity marked with attribute are considered used</summary>
		Members = 2,
		/// <summary>Entity marked with attribute and all its members considered used</summary>
		WithMembers = Itself | Members
	}
}
