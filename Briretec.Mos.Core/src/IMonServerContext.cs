using System.Security.Cryptography.X509Certificates;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Security.Runtime;

namespace Briretec.Mos.Core {
	/// <summary>
	/// Интерфейс контекста серверной части
	/// </summary>
	public interface IMonServerContext : IMonContext {
		/// <summary>
		/// Выполняет попытку открыть сессию подключения пользователя
		/// </summary>
		/// <param name="user">Объект пользователя, запросившего сессию подключения</param>
		/// <returns>Признак продолжения сессии</returns>
		bool OpenSession(MonRuntimeUser user);

		/// <summary>
		/// Закрывает сессию подключения
		/// </summary>
		void CloseSession();

		/// <summary>
		/// Выполняет попытку авторизации пользователя
		/// </summary>
		/// <param name="username">Имя пользователя</param>
		/// <param name="password">Пароль</param>
		/// <param name="user">Объект-прототип runtime-пользователя по конфигурации, если авторизация пройдена</param>
		/// <returns>True если авторизовано</returns>
		bool IsAuthorized(string username, string password, out MonRuntimeUser user);

		/// <summary>
		/// Проверяет, есть ли в рантайме объект с данным статусом
		/// </summary>
		/// <param name="stamp">Статус</param>
		bool IsUniqueStamp([NotNull]MonObjectStamp stamp);

		/// <summary>
		/// Возвращает runtime объект текущего пользователя по контексту выполнения
		/// </summary>
		MonRuntimeUser GetCurrentUser();

		/// <summary>
		/// Возвращает собственный runtime сертификат
		/// </summary>
		X509Certificate2 GetOwnCertificate();

		/// <summary>
		/// Регистрация объекта
		/// </summary>
		/// <param name="creator">Регистрируемый объект</param>
		void RegisterObject([Annotations.NotNull]IMonTrackingObject creator);

		/// <summary>
		/// Адрес сервера контекста
		/// </summary>
		string ServerUrl { get; }
		/// <summary>
		/// Сжатие сообщений
		/// </summary>
		bool CompressionEnabled { get; }
		/// <summary>
		/// Путь буфера данных контекста
		/// </summary>
		string BacklogPath { get; }
		/// <summary>
		/// Настройки диспетчера
		/// </summary>
		IMonDispatcherSettings DispatcherSettings { get; }
	}
}
