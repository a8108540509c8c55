/*
 * Exception type carrying a ShowError flag, which both constructors default to true; the second
 * constructor also passes a message and inner exception to Exception.
 */
using System;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonReconnectException : Exception
    {
        public MonReconnectException(bool showError=true)
        {
            ShowError = showError;
        }

        public MonReconnectException(string message, Exception innerException, bool showError = true)
            : base(message, innerException)
        {
            ShowError = showError;
        }

        public bool ShowError { get; private set; }
    }
}
