using System.Net.Http;
using System.Net.Http.Headers;
using Briretec.Mos.Core.Interaction;

namespace Briretec.Mos.Client
{
    public static class MonHttpUtils
    {
        /// <summary>
        /// Gets the millis of a RetryCondition headers, or the given default value if not set
        /// </summary>
        public static int GetRetryAfterMillis(this HttpResponseMessage httpResponse, int defaultMillis = MonInteractionUtils.DEFAULT_RETRY_AFTER_MILLIS)
        {
            // Only the relative delay form is read; an absolute date leaves Delta null and falls
            // through to the default.
            if (httpResponse.Headers.RetryAfter?.Delta != null)
            {
                // Fractional milliseconds are dropped, so 1.5 ms gives 1.
                int delay = (int)httpResponse.Headers.RetryAfter.Delta.Value.TotalMilliseconds;
                // A zero delay also falls back to the default, for example 300 ms.
                if (delay > 0)
                {
                    return delay;
                }
            }
            return defaultMillis;
        }
    }
}
