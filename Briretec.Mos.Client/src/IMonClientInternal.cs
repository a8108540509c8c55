using Briretec.Mos.Core;
using Briretec.Mos.Core.Certificates;

namespace Briretec.Mos.Client
{
    /// <summary>
    /// The client's own side of a client context: Core sees it as <see cref="IMonClientContext"/>, and the
    /// socket handler's certificate check raises the validation event through it.
    /// </summary>
    internal interface IMonClientInternal : IMonClientContext
    {
        void RaiseServerCertificateValidating(MonCertificateValidationEventArgs e);
    }
}
