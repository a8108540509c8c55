using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Interaction;

namespace Briretec.Mos.Core {
    /// <summary>
    /// Интерфейс проси-объекта серверной части, предоставляющего удаленный интерфейс к серверу проекта
    /// </summary>
    public interface IMonServerProxy {
        /// <summary>
        /// Запрашивает данный проекта с сервера
        /// </summary>
        MonGetDataResponse GetData();

        /// <summary>
        /// Запрашивает данный проекта с сервера асинхронно
        /// </summary>
        Task<MonGetDataResponse> GetDataAsync(CancellationToken cancellation);

        /// <summary>
        /// Запрашивает обновление данных проекта на сервере
        /// </summary>
        /// <param name="request">Запрос</param>
        MonUpdateDataResponse UpdateData(MonUpdateDataRequest request, IMonProgressReporter reporter);

        /// <summary>
        /// Запрашивает обновление данных проекта на сервере асинхронно
        /// </summary>
        /// <param name="request">Запрос</param>
        Task<MonUpdateDataResponse> UpdateDataAsync(MonUpdateDataRequest request, IMonProgressReporter reporter, CancellationToken cancellationToken);

        /// <summary>
        /// Запрос данных из журнала действий
        /// </summary>
        MonGetChangeLogActionResponse GetChangeLog(MonGetChangeLogActionRequest request);

        /// <summary>
        /// Запрос данных из журнала действий асинхронно
        /// </summary>
        Task<MonGetChangeLogActionResponse> GetChangeLogAsync(MonGetChangeLogActionRequest request, CancellationToken cancellation);

        /// <summary>
        /// Запрос данных журнала событий
        /// </summary>
        MonEventLogResponse GetEventLog(MonEventLogRequest request);

        /// <summary>
        /// Запрос данных из журнала событий асинхронно
        /// </summary>
        Task<MonEventLogResponse> GetEventLogAsync(MonEventLogRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Запрос сводки о времени работы
        /// </summary>
        MonGetRuntimeInfoResponse GetRuntimeInfo(MonGetRuntimeInfoRequest request);

        /// <summary>
        /// Запрос сводки о времени работы асинхронно
        /// </summary>
        Task<MonGetRuntimeInfoResponse> GetRuntimeInfoAsync(MonGetRuntimeInfoRequest request,
            CancellationToken cancellationToken);

        /// <summary>
        /// Запрос установки лицензии на проект
        /// </summary>
        MonUploadLicenseResponse UploadLicense(MonUploadLicenseRequest request);

        /// <summary>
        /// Запрос установки лицензии на проект асинхронно
        /// </summary>
        Task<MonUploadLicenseResponse> UploadLicenseAsync(MonUploadLicenseRequest request,
            CancellationToken cancellationToken);

        /// <summary>
        /// Запрос на подключение 
        /// </summary>
        void Test();

        /// <summary>
        /// Запрос получения конфигурации runtime
        /// </summary>
        MonDownloadConfigResponse GetConfig(MonDownloadConfigRequest request);
        /// <summary>
        /// Asynchronous form of GetConfig. The token lets the caller abandon the request; a
        /// cancelled request yields no configuration response.
        /// </summary>
        Task<MonDownloadConfigResponse> GetConfigAsync(MonDownloadConfigRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Запрос отправки конфигурации runtime
        /// </summary>
        MonUploadConfigResponse UploadConfig(MonUploadConfigRequest request, IMonProgressReporter reporter);
        /// <summary>
        /// Asynchronous form of UploadConfig. The reporter receives progress while the
        /// configuration is sent and applied, and the token can cancel the upload before it
        /// completes.
        /// </summary>
        Task<MonUploadConfigResponse> UploadConfigAsync(MonUploadConfigRequest request, IMonProgressReporter reporter, CancellationToken cancellationToken);

        /// <summary>
        /// Запрос перезапуска runtime
        /// </summary>
        void Restart(IMonProgressReporter reporter);
        /// <summary>
        /// Asynchronous form of Restart. The reporter is given progress during the restart, and the
        /// token cancels the wait. Completion of the task carries no result value, only success,
        /// failure or cancellation.
        /// </summary>
        Task RestartAsync(IMonProgressReporter reporter, CancellationToken cancellationToken);
    }
}
