namespace Briretec.Mos.Core.Common.History {
	/// <summary>
	/// Интерфейс свойств объекта Объект Истории с переменными переменной Универсального Источника
	/// данных
	/// </summary>
	public interface IMonCommonHistoryObject {
		/// <summary>
		/// Операции записи истории, допустимые для переменной Универсального Источника данных
		/// </summary>
		MonHistoryAccessRights HistoryAccessRights { get; set; }
	}
}
