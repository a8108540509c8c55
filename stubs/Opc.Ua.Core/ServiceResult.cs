// Plain in-process stand-in for the OPC UA stack: the result of an operation (status code, symbolic
// id, namespace, text and inner exception).
using System;

namespace Opc.Ua
{
    public class ServiceResult
    {
        public static readonly ServiceResult Good = new ServiceResult(StatusCodes.Good);

        public ServiceResult(StatusCode code)
        {
            StatusCode = code;
        }

        public ServiceResult(StatusCode code, LocalizedText localizedText) : this(code)
        {
            LocalizedText = localizedText;
        }

        public ServiceResult(StatusCode code, Exception innerException) : this(code)
        {
            InnerException = innerException;
            LocalizedText = innerException?.Message;
        }

        public ServiceResult(StatusCode code, string symbolicId, string namespaceUri, LocalizedText localizedText)
            : this(code, localizedText)
        {
            SymbolicId = symbolicId;
            NamespaceUri = namespaceUri;
        }

        /// <summary>The result a ServiceResultException carries; any other exception gives BadUnexpectedError.</summary>
        public ServiceResult(Exception exception)
            : this(exception is ServiceResultException sre ? sre.StatusCode : StatusCodes.BadUnexpectedError, exception)
        {
            if (exception is ServiceResultException e && e.Result != null)
            {
                SymbolicId = e.Result.SymbolicId;
                NamespaceUri = e.Result.NamespaceUri;
                LocalizedText = e.Result.LocalizedText ?? LocalizedText;
            }
        }

        public StatusCode StatusCode { get; }

        public string SymbolicId { get; }

        public string NamespaceUri { get; }

        public LocalizedText LocalizedText { get; }

        public Exception InnerException { get; }

        public static bool IsGood(ServiceResult status) => status == null || StatusCode.IsGood(status.StatusCode);

        public static bool IsBad(ServiceResult status) => status != null && StatusCode.IsBad(status.StatusCode);

        public static implicit operator ServiceResult(StatusCode code) => new ServiceResult(code);

        public static implicit operator ServiceResult(uint code) => new ServiceResult(code);

        public override string ToString() =>
            string.IsNullOrEmpty(LocalizedText?.Text) ? StatusCode.ToString() : StatusCode + " '" + LocalizedText.Text + "'";
    }
}
