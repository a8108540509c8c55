using Briretec.Mos.Core.Security;

namespace Briretec.Mos.Core.Common.History {
	/// <summary>
	/// Интерфейс прототипа объекта Объект Истории: права доступа к истории вместе с локальными
	/// правами доступа клиентов
	/// </summary>
	public interface IMonHistoryObjectPrototype : IMonLocalClientAccessObjectPrototype, IMonCommonHistoryObject {
	}
}
