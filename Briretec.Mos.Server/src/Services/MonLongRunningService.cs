/*
 * Hosted background service that drains the shared MonBackgroundTaskQueue. It calls
 * WaitOrExecuteAsync in a loop until the host's stopping token is cancelled, and disposes the
 * queue along with itself.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Briretec.Common.Utils;

using Microsoft.Extensions.Hosting;

namespace Briretec.Mos.Server.Services
{
    public class MonLongRunningService : BackgroundService
    {
        private readonly MonBackgroundTaskQueue _backgroundTaskQueue;

        public MonLongRunningService(MonBackgroundTaskQueue backgroundTaskQueue)
        {
            _backgroundTaskQueue = backgroundTaskQueue ?? throw new ArgumentNullException(nameof(backgroundTaskQueue));
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                // Each call runs at most one task or returns after the queue's wait timeout, so
                // the loop rechecks the token regularly.
                await _backgroundTaskQueue.WaitOrExecuteAsync(stoppingToken);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            _backgroundTaskQueue.SilentDispose();
        }
    }
}
