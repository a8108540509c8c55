// Plain in-process stand-in for the OPC UA stack: the exception that carries a ServiceResult.
using System;

namespace Opc.Ua
{
    public class ServiceResultException : Exception
    {
        public ServiceResultException(uint statusCode)
            : this(new ServiceResult(statusCode))
        {
        }

        public ServiceResultException(uint statusCode, string message)
            : this(new ServiceResult(statusCode, message))
        {
        }

        public ServiceResultException(uint statusCode, Exception innerException)
            : base(innerException?.Message ?? new StatusCode(statusCode).ToString(), innerException)
        {
            Result = new ServiceResult(statusCode, innerException);
        }

        public ServiceResultException(ServiceResult status)
            : base(GetMessage(status), status?.InnerException)
        {
            Result = status ?? new ServiceResult(StatusCodes.Bad);
        }

        public ServiceResult Result { get; }

        public uint StatusCode => Result.StatusCode.Code;

        private static string GetMessage(ServiceResult status)
        {
            if (status == null)
            {
                return "Bad";
            }

            return string.IsNullOrEmpty(status.LocalizedText?.Text) ? status.StatusCode.ToString() : status.LocalizedText.Text;
        }
    }
}
