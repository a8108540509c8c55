using System;

namespace Briretec.Mos.Core.Common.History {
	/// <summary>
	/// Операции записи истории, допустимые для переменной Универсального Источника данных
	/// </summary>
	[Flags]
	public enum MonHistoryAccessRights : long {
		/// <summary>
		/// No access
		/// </summary>
		None = 0,

		/// <summary>
		/// Read access
		/// </summary>
		Read = 1
	}
}
