/*
 * Consumer that applies changes synchronously under a cancellation token.
 */
using System.Threading;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonChangesConsumer
    {
        void ApplyChanges(CancellationToken cancellationToken);
    }
}
