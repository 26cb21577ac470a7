/*
 * Builds the failure result that AccountService.Process returns for malformed, unknown or
 * unhandled messages. It logs a non-empty hint as an error first, then pairs Status.Failed with an
 * empty byte array, so callers get an array rather than null.
 */
using DigestUtil = App.Utils.DigestUtil;
using App.Storage.Entity;
using App.Storage.Dao;
using Exception = System.Exception;
using App.WorkerFlow;
using App.Cloud.Common;
using System.Text.Json;
using App.Service.Pipe.Protocol;
using App.Service.Negotiate;
using App.Negotiate.Common;
using static App.Utils.Ext;
using UserInfo = App.Service.Pipe.Protocol.UserInfo;
using Status = App.Service.Negotiate.Common.Status;
using App.Utils;

namespace App.Service {
    internal partial class AccountService {
        private static System.Tuple<Status, byte[]> BuildFailure(string hint) {
            if (!string.IsNullOrEmpty(hint)) Logger<AccountService>.E(hint);
            return System.Tuple.Create(Status.Failed, System.Array.Empty<byte>());
        }
    }
}
