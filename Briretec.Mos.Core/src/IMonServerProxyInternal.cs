using System;
using Briretec.Mos.Core.Certificates;

namespace Briretec.Mos.Core {
    /// <summary>
    /// Интерфейс внутренних функций проси-объекта
    /// </summary>
    public interface IMonServerProxyInternal {
        /// <summary>
        /// Версия клиента
        /// </summary>
        Version ClientVersion { get; }

        /// <summary>
        /// Вызывает событие ServerCertificateValidating
        /// </summary>
        /// <param name="e">Аргументы события</param>
        void RaiseServerCertificateValidating(MonCertificateValidationEventArgs e);
    }
}
