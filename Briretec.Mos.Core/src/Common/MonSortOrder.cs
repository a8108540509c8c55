namespace Briretec.Mos.Core.Common {
	/// <summary>
	/// The underlying type is long; Ascending is 0 and so is the default, while Descending is 1.
	/// </summary>
	public enum MonSortOrder : long {
		/// <summary>
		/// Значения сортируются по неуменьшению, пример: 10, 20, 20, 30
		/// </summary>
		Ascending,
		/// <summary>
		/// Значения сортируются по невозрастанию, пример: 30, 20, 20, 10
		/// </summary>
		Descending,
		/// <summary>
		/// No order asked for: values are taken as the source gives them.
		/// </summary>
		None,
		Asc = Ascending,
		Desc = Descending
	}
}
