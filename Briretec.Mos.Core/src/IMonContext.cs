using System;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.ServerManagement;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core {
	/// <summary>
	/// Интерфейс контекста проекта
	/// </summary>
	public interface IMonContext : IMonTrackingObject, IMonSlotIndexHolder, IMonContextDependent {
		/// <summary>
		/// Объект для синхронизации доступа к контенту контекста проекта в многопоточных приложениях
		/// </summary>
		object SyncRoot { get; }

		/// <summary>
		/// Добавляет запись лога
		/// </summary>
		/// <param name="source">Источник записи</param>
		/// <param name="message">Сообщение записи</param>
		/// <param name="type">Уровень записи</param>
		void Log(object source, string message, MonLogEventType type);

		/// <summary>
		/// Менеджер регистрации и учета изменений в проекте
		/// </summary>
		MonChangeTracker ChangeTracker { get; }
		/// <summary>
		/// Менеджер безопасности
		/// </summary>
		MonSecurityManager SecurityManager { get; }
		/// <summary>
		/// Менеджер тегов
		/// </summary>
		MonTagManager TagManager { get; }
		/// <summary>
		/// Менеджер устройств
		/// </summary>
		MonDeviceManager DeviceManager { get; }
		/// <summary>
		/// Менеджер OPC-UA
		/// </summary>
		MonOpcUaManager OpcUaManager { get; }
		/// <summary>
		/// Менеджер шлюза
		/// </summary>
		MonServerManager ServerManager { get; }
		/// <summary>
		/// Менеджер временных рядов
		/// </summary>
		MonTimeSeriesManager TimeSeriesManager { get; }
		/// <summary>
		/// Менеджер хранилищ событий и архивных данных
		/// </summary>
		MonStoreManager StoreManager { get; }
		/// <summary>
		/// Менеджер скриптов
		/// </summary>
		MonScriptManager ScriptManager { get; }

		/// <summary>
		/// Возвращает глобыльный идентификатор проекта
		/// </summary>
		/// <returns>Глобыльный идентификатор проекта</returns>
		Guid GetUid();

		/// <summary>
		/// Возвращает глобыльный идентификатор сервера, обслуживающего проект
		/// </summary>
		/// <returns>Глобыльный идентификатор сервера</returns>
		Guid GetServerUid();

		/// <summary>
		/// Текущий порядковый номер
		/// </summary>
		long ActualSerialNumber { get; }

		/// <summary>
		/// Задает порядковый номер
		/// </summary>
		/// <param name="serialNumber">Порядковый номер</param>
		void SpecifySerialNumber(long serialNumber);
	}
}
