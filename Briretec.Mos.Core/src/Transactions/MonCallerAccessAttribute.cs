/*
 * Attribute carrying one settable IsAllowed flag, which is true when the parameterless constructor
 * is used.
 */
using System;

namespace Briretec.Mos.Core.Transactions {
	public sealed class MonCallerAccessAttribute : Attribute {
		public MonCallerAccessAttribute(bool isAllowed) {
			this.IsAllowed = isAllowed;
		}

		public MonCallerAccessAttribute() : this(true) { }

		public bool IsAllowed { get; set; }
	}
}
