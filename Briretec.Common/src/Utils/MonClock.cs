/*
 * Awaitable delay built on a TaskCompletionSource: a one-shot Timer completes it after the given
 * milliseconds, while a registration on the token cancels it, so awaiting throws
 * TaskCanceledException if cancellation comes first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Common.Utils
{
    public class MonClock
    {
        // https://stackoverflow.com/questions/17096765/what-would-cancellationtoken-none-do-in-task-delay
        public static async Task WaitAsync(int millis, CancellationToken cancellationToken)
        {
            // -1 means no timer at all, so the wait ends only through cancellation; with
            // CancellationToken.None it never completes.
            if (millis < -1)
            {
                throw new ArgumentOutOfRangeException(nameof(millis));
            }

            // Zero returns at once without checking the token, so an already cancelled token does
            // not throw here.
            if (millis == 0)
            {
                return;
            }

            // Wrap it in a using to dispose the timer automatically when we're done / cancelled
            var waitTillElapsedTask = new TaskCompletionSource<bool>();
            if (millis == -1)
            {
                using (cancellationToken.Register(state => ((TaskCompletionSource<bool>)state).TrySetCanceled(), waitTillElapsedTask))
                    await waitTillElapsedTask.Task.ConfigureAwait(continueOnCapturedContext: false);
            }
            else
            {
                // A period of Infinite makes the timer fire once; whichever of elapse or
                // cancellation comes first settles the task, the other Try call does nothing, and
                // both are disposed when the await ends.
                using (new Timer(state => ((TaskCompletionSource<bool>)state).TrySetResult(true), waitTillElapsedTask, millis, Timeout.Infinite))
                using (cancellationToken.Register(state => ((TaskCompletionSource<bool>)state).TrySetCanceled(), waitTillElapsedTask))
                    await waitTillElapsedTask.Task.ConfigureAwait(continueOnCapturedContext: false);
            }
        }
        
        public static Task WaitAsync(int millis)
        {
            return WaitAsync(millis, CancellationToken.None);
        }
    }
}
