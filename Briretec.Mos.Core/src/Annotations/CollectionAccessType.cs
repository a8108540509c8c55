using System;

namespace Briretec.Mos.Core.Annotations {

	/// <summary>
	/// Describes the accessibility type of collection contents.
	/// </summary>
	/// <seealso cref="Briretec.Mos.Core.Annotations.CanBeNullAttribute"/>
	/// <seealso cref="Briretec.Mos.Core.Annotations.NotNullAttribute"/>
	[Flags]
	public enum CollectionAccessType
	{
		/// <summary>
		/// Specifies that it is unknown whether the method can read or modify a collection's contents.
		/// </summary>
		None = 0,
		/// <summary>
		/// Specifies that a method can get concrete elements from a collection, or enumerate it.
		/// </summary>
		Read = 1,
		/// <summary>
		/// Specifies that a method can add, remove or replace concrete elements in a collection.
		/// </summary>
		ModifyExistingContent = 2,
		/// <summary>
		/// Flags mask for detecting any mutations on a collection.
		/// The method both can modify a collection's contents and change the collection size.
		/// </summary>
		UpdatedContent = 6
	}
}
