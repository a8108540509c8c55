/*
 * Flag values for collection access, where UpdatedContent (6) also sets the ModifyExistingContent
 * bit (2).
 */
using System;

namespace Briretec.Mos.Core.Runtime.Annotations
{
	[Flags] public enum CollectionAccessType
	{
		None = 0,
		Read = 1,
		ModifyExistingContent = 2,
		UpdatedContent = 6
	}
}
