/*
 * Producer of a common action whose task may yield null instead of a sequence of items awaiting
 * execution.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonCommonActionProducer
    {
        [ItemCanBeNull]
        Task<IEnumerable<MonAwaitExecutionItem>> CommonActionAsync(CancellationToken cancellationToken);
    }
}
