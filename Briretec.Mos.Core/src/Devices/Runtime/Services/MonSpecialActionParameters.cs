/*
 * Bundles a cancellation token, fixed at construction, with an optional settable set of
 * await-execution items that may stay null.
 */
using System.Collections.Generic;
using System.Threading;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public class MonSpecialActionParameters
    {
        #region Ctors

        public MonSpecialActionParameters(CancellationToken cancellationToken)
        {
            CancellationToken = cancellationToken;
        }

        #endregion

        public CancellationToken CancellationToken { get; }

        [CanBeNull]
        public IEnumerable<MonAwaitExecutionItem> AsyncStates { get; set; }
    }
}
