using System;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Devices.Runtime.Obtainers
{
    /// <summary>
    /// ошибки при чтении сырых данных из устройства (obtainer), которые нельзя задать через статусы
    /// </summary>
    public class MonObtainerException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MonObtainerException(string message, Exception innerException, MonRuntimeValueStatus status, DateTime utcTime) : base(message, innerException)
        {
            // The status is carried separately from the message so callers can report a quality
            // without parsing the text.
            Status = status;
            // Stored as given; the kind of the time is not normalised here.
            UtcTime = utcTime;
        }

        /// <summary>
        /// Completed Utc DateTime 
        /// </summary>
        public DateTime UtcTime { get; }

        /// <summary>
        /// completed status
        /// </summary>
        public MonRuntimeValueStatus Status { get; }
    }
}
