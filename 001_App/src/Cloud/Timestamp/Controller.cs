/*
 * Fetches a server timestamp with a JSON GET call and accepts it only if its signature verifies
 * against the server public key for the current location. The shared call object is disposed and
 * rebuilt whenever the account location changes.
 */
using App.Cloud.Common;
using App.Utils;
using System.Collections.Generic;

namespace App.Cloud.Timestamp
{
    internal class Controller : ITimestampController
    {
        private volatile JsonCall _jsonCall = JsonCall.CreateInstance(AccountUtil.Location, null,
            [s_apiPath.GetTimestamp]);
        private readonly object _lock = new();

        /// <summary>
        /// Double-checked: the unlocked region test keeps the usual path free of locking, and the
        /// second test inside the lock stops two threads from both disposing and replacing the
        /// call.
        /// </summary>
        private void CreateJsonCall()
        {
            if (!AccountUtil.Location.Equals(_jsonCall.GetRegion()))
            {
                lock (_lock)
                {
                    if (!AccountUtil.Location.Equals(_jsonCall.GetRegion()))
                    {
                        _jsonCall!.Dispose();
                        _jsonCall = JsonCall.CreateInstance(AccountUtil.Location, null,
                            [s_apiPath.GetTimestamp]);
                    }
                }
            }
        }

        internal override long GetTimestamp()
        {
            bool Verifier(TimestampResponse resp)
            {
                // A missing data block or an empty signature rejects the response before any key
                // check.
                if (string.IsNullOrEmpty(resp.Data?.Signature))
                {
                    return false;
                }
                return EcUtil.VerifyWithServerPublicKey(resp.Data.Signature!, AccountUtil.Location,
                    new Dictionary<string, string> {
                    { "timestamp", resp.Data.Timestamp.ToString() },
                    });
            }

            CreateJsonCall();
            // Blocks on the async call; the verifier runs on the decoded response.
            var (resp, errorCode) = _jsonCall.MakeGetCallAsync<TimestampResponse>(s_apiPath.GetTimestamp, Verifier).Result;
            if (errorCode != HttpErrorCode.Ok)
            {
                // -1 marks failure, so callers must not read it as a time.
                return -1;
            }
            return resp.Data.Timestamp;
        }

        /// <summary>
        /// Static, so it is set before the instance initializer of _jsonCall reads it.
        /// </summary>
        private static readonly SolvonoConfig.ApiPath s_apiPath = SolvonoConfig.GetApiConfig().Path;
    }
}
