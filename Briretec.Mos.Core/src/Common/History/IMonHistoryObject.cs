using Briretec.Mos.Core.Security;

namespace Briretec.Mos.Core.Common.History {
	/// <summary>
	/// Интерфейс объекта Объект Истории с переменными переменной Универсального Источника данных
	/// </summary>
	public interface IMonHistoryObject : IMonLocalClientAccessObject, IMonCommonHistoryObject {
		/// <summary>
		/// Переменная поддерживает чтение истории
		/// </summary>
		bool SupportedHistoryRead { get; }
	}
}
