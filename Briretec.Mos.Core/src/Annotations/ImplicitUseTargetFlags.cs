using System;
namespace Briretec.Mos.Core.Annotations {
	/// <summary>
	/// Specifies what code construct or how must be preserved from being removed by compiler 
	/// or used by external code (used for prevent false-positive notifications producing by ReSharper's "unused declaration" analysis)
	/// </summary>
	[Flags]
	public enum ImplicitUseTargetFlags
	{
		/// <summary>
		/// Specifies [PublicAPI] behavior (both string, type or construct)
		/// </summary>
		Default = Itself,
		/// <summary>
		/// Indicates that entity itself (string, type or construct) must be preserved from being removed,
		/// like it is "entry-point" - code which should not be removed even in the hypothetical case of compiler or runtime API 
		/// uses which are regards to reflection
		/// </summary>
		Itself = 1,
		/// <summary>
		/// Indicates that all members declared in attributed type or namespace must be marked as used.
		/// </summary>
		Members = 2,
		/// <summary>
		/// Entity constructor itself and all it's members (fields, properties, events and methods) are implicitly used
		/// </summary>
		WithMembers = Members | Itself
	}
}
