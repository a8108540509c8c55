/*
 * Declares an attribute with no members and no usage restrictions of its own.
 */
using System;

namespace Briretec.Mos.Core.Scripts.Runtime{
	public class MonJsIgnoreMember: Attribute
	{
	}
}
