/*
 * Sends an HTTP request with up to three attempts, widening the timeout each time.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace App.Utils {
    class HttpUtil {
        private static readonly int s_retryMaxTimes = 2;

        /// <summary>
        /// creator runs once per attempt, since a request message cannot be sent twice. Attempts
        /// are limited to 5 s, then 10 s, then no limit; the third failure is rethrown.
        /// </summary>
        internal static async Task<HttpResponseMessage> SendAsync(
            HttpClient client,
            Func<HttpRequestMessage> creator) {
            var cancellation = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            var retry = 1;
            while (true) {
                try {
                    // Non-success status codes come back as responses and are not retried; only
                    // thrown errors such as timeouts and connection failures are.
                    return await client.SendAsync(creator(), cancellation.Token);
                } catch (Exception e) {
                    cancellation.Dispose();
                    Logger<HttpUtil>.E($"HTTP client exception: {e.ToLoggingString()}");
                    // After the first failure (retry 1) the second attempt gets 10 s.
                    if (retry < s_retryMaxTimes) {
                        cancellation = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                        Logger<HttpUtil>.D($"Retry the failed HTTP request on {creator()?.RequestUri?.AbsolutePath}, time {retry}");
                    } else if (retry == s_retryMaxTimes) {
                        cancellation = new CancellationTokenSource(Timeout.InfiniteTimeSpan);
                        Logger<HttpUtil>.D($"Retry the failed HTTP request on {creator()?.RequestUri?.AbsolutePath}, time {retry}");
                    } else {
                        throw;
                    }
                    ++retry;
                }
            }
        }
    }
}
