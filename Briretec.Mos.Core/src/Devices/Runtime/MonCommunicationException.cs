using System;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonCommunicationException : Exception
    {
        /// <summary>
        /// ShowError defaults to true, so a caller must opt out explicitly to keep the error quiet.
        /// </summary>
        public MonCommunicationException(bool showError = true)
        {
            ShowError = showError;
        }

        public MonCommunicationException(string message, Exception innerException, bool showError = true)
            : base(message, innerException)
        {
            ShowError = showError;
        }

        /// <summary>
        /// Gets the current reconnection status.
        /// </summary>
        public bool Reconnecting { get; set; }

        /// <summary>
        /// Indicates whether an error message is to be shown.
        /// </summary>
        public bool ShowError { get; private set; }

        public bool IsIntent { get; set; }
    }
}
