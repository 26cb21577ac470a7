/*
 * These are account calls to the cloud service: checking an access token and fetching the user's
 * profile. Both are synchronous POSTs through a shared JsonCall, which is rebuilt whenever the
 * account location changes. Each public method first calls CreateJsonCall, then posts a JSON body
 * holding the token and the current time, with an x-dsf-domain header. When the token is rejected,
 * both methods do the same three things in the same order: clear the in-memory account, delete the
 * cached account record and notify the client.
 */
using App.Cloud.Common;
using App.Service.Pipe.Protocol;
using App.Storage.Dao;
using App.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace App.Cloud.Account
{
    internal class Controller : IAccountController
    {
        private static readonly SolvonoConfig.ApiPath s_ApiPath = SolvonoConfig.GetApiConfig().Path;

        /// <summary>
        /// Volatile so that the unlocked region check in CreateJsonCall sees an instance that
        /// another thread swapped in.
        /// </summary>
        private volatile JsonCall _jsonCall =
            JsonCall.CreateInstance(AccountUtil.Location,
                new string[] { s_ApiPath.GetUserInfo },
                null);

        private readonly object _lock = new object();

        /// <summary>
        /// This is a double-checked replacement. The first check skips the lock in the common case
        /// where the region is unchanged. The second stops two threads that both saw a mismatch
        /// from each building a new instance.
        /// </summary>
        private void CreateJsonCall()
        {
            if (AccountUtil.Location.Equals(_jsonCall.GetRegion()))
            {
                return;
            }
            lock (_lock)
            {
                if (AccountUtil.Location.Equals(_jsonCall.GetRegion()))
                {
                    return;
                }
                _jsonCall.Dispose();
                _jsonCall =
                JsonCall.CreateInstance(AccountUtil.Location,
                    new string[] { s_ApiPath.GetUserInfo },
                    null);
            }
        }

        internal override bool AuthAccessToken(string accessToken)
        {
            if (string.IsNullOrEmpty(accessToken) || string.IsNullOrEmpty(AccountUtil.Domain))
            {
                throw new ArgumentException("access token or url is null or empty");
            }
            CreateJsonCall();
            string request = JSON.ToJson(
                new AuthAccessTokenRequest()
                {
                    AccessToken = accessToken,
                    Timestamp = TimeUtil.Current()
                }
            );
            Dictionary<string, string> header = new Dictionary<string, string>
            {
                {"x-dsf-domain", AccountUtil.Domain}
            };
            // Result blocks the caller until the POST finishes, and only the error code is used;
            // the response body is ignored.
            HttpErrorCode error = _jsonCall.MakePostCallAsync<AuthAccessTokenResponse>(s_ApiPath.AuthAccessToken, request, header).Result.Item2;
            if (error == HttpErrorCode.AuthLoginTokenInvalid)
            {
                AccountUtil.Clear();
                IAccountCacheDao.GetProvider().Del();
                AccountUtil.SendAuthTokenFailedToClient();
                return false;
            }
            // Without a connection the in-memory account is cleared but true is still returned,
            // and any other error, like Ok, also returns true.
            if (error == HttpErrorCode.InternetUnavailable)
            {
                AccountUtil.Clear();
            }
            return true;
        }

        internal override UserInfo GetUserInfo(string accessToken, string domain)
        {
            if (string.IsNullOrEmpty(accessToken) || string.IsNullOrEmpty(domain))
            {
                throw new ArgumentException("access token or url is null or empty");
            }
            CreateJsonCall();
            string request = JSON.ToJson(
                new GetInfoRequest
                {
                    AccessToken = accessToken,
                    Timestamp = TimeUtil.Current()
                }
            );
            var header = new Dictionary<string, string>
            {
                {"x-dsf-domain", domain}
            };
            // Unlike in AuthAccessToken, the domain header comes from the argument rather than
            // from AccountUtil.
            var response = _jsonCall.MakePostCallAsync<GetInfoResponse>(s_ApiPath.GetUserInfo, request, header).Result;
            GetInfoResponse content = response.Item1;
            HttpErrorCode error = response.Item2;
            if (error == HttpErrorCode.Ok)
            {
                // Each missing text field becomes an empty string, and Avatar falls back to empty
                // when it or its Default is null.
                return new UserInfo
                {
                    Valid = true,
                    UserName = content.Data.UserName ?? string.Empty,
                    AccountName = content.Data.AccountName ?? string.Empty,
                    SsoId = content.Data.UserId ?? string.Empty,
                    Avatar = content.Data.Avatar?.Default ?? string.Empty,
                    MaskMobile = content.Data.MaskMobile ?? string.Empty,
                    MaskEmail = content.Data.MaskEmail ?? string.Empty,
                    Country = content.Data.Country ?? string.Empty
                };
            }
            if (error == HttpErrorCode.AuthLoginTokenInvalid)
            {
                AccountUtil.Clear();
                IAccountCacheDao.GetProvider().Del();
                AccountUtil.SendAuthTokenFailedToClient();
                return new UserInfo
                {
                    ErrorMsg = HttpErrorCode.AuthLoginTokenInvalid.ToString()
                };
            }
            // Any other code, such as InternetUnavailable or BadHttpStatus, surfaces as an
            // IOException carrying the code's name.
            throw new IOException(error.ToString());
        }
    }
}
