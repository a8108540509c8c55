using System;

namespace Briretec.Mos.Core.Annotations {
	/// <summary>
	/// Specify why and how attributed entity should be preserved from being removed by compiler or used
	/// by external code.
	/// Used for prevent false-positive notifications producing by ReSharper's "unused declaration" analysis.
	/// </summary>
	[Flags]
	public enum ImplicitUseKindFlags
	{
		/// <summary>
		/// Implicitly use more common kinds - access (<see cref="Access"/>) and assignment (<see cref="Assign"/>). 
		/// </summary>
		Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
		/// <summary>
		/// Entity marked with this flags is implicitly used by read (by using it's value) or by execution
		/// (apply "()" operator on the type which inherits from <see cref="Delegate"/>).
		/// If attributed entity is class then access means direct instantiation of the class
		/// and any access to it's static members.
		/// Access by inheritance (i.e. extending attributed class) <b>does not</b> mean access.
		/// </summary>
		Access = 1,
		/// <summary>
		/// Entity marked with this flags is implicitly used by assignment. If attributed entity is property
		/// then assignment means to use it setter.
		/// </summary>
		Assign = 2,
		/// <summary>
		/// Entity marked with this flags is implicitly used by instantiation, where constructor signature
		/// exactly corresponds to attributed constructor signature. <b>Only for constructor usage.</b>
		/// </summary>
		InstantiatedWithFixedConstructorSignature = 4,
		/// <summary>
		/// Entity marked with this flags is implicitly used by instantiation, but unknown whether it's constructor
		/// signature corresponds to attributed constructor signature or there are exact no any explicit constructors declared
		/// for attributed class (in this case default parameterless constructor is used).
		/// For attributed class means any access to it's static member or instantiation.
		/// <b>Only for constructor usage.</b>
		/// </summary>
		InstantiatedNoFixedConstructorSignature = 8,
	}
}
