using System;

namespace Briretec.Mos.Core.Runtime.Annotations
{
    /// <summary>
	/// Valid usage kinds for the attribute. The default value is [UsedImplicitly]
	/// which means that the symbol should considered in use if it is either
	/// accessed or assigned somewhere.
	/// </summary>
	[Flags]
	public enum ImplicitUseKindFlags
	{
		/// <summary>
		/// Access, Assign and fixed-signature instantiation together, 1 | 2 | 4 = 7.
		/// </summary>
		Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
		/// <summary>Only entity marked with attribute considered used (accessed)</summary>
		Access = 1,
		/// <summary>Indicates implicit assignment to a member</summary>
		Assign = 2,
		/// <summary>
		/// Indicates implicit instantiation of a type with fixed constructor signature
		/// </summary>
		/// <remarks>
		/// That means any unused constructor parameters won't be reported as such.
		/// </remarks>
		InstantiatedWithFixedConstructorSignature = 4,
		/// <summary>Indicates implicit instantiation of a type</summary>
		InstantiatedNoFixedConstructorSignature = 8,
	}
}
