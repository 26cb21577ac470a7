/*
 * Account service contract: it builds account hash data, classifies a peer's account type, and
 * drives a negotiation per sessionId through Build, Process (which returns a Status and reply
 * bytes), GetSessionKey and ClearSessionInfo, alongside login, logout, readiness and callback
 * registration.
 */
using App.Pipe.Protocol;
using App.Service.Negotiate.Common;

namespace App.Service.Interface
{
    using System;

    interface IAccountService
    {
        byte[] GetAccountHashData(int length);
        byte[] GetNoneAccountHashData(int length);
        int ParsePeerAccountTypeByData(byte[] data);
        byte[] Build(string sessionId);
        Tuple<Status, byte[]> Process(string sessionId, byte[] data);
        byte[] GetSessionKey(string sessionId);
        int ParsePeerAccountTypeById(string sessionId);
        void ClearSessionInfo(string sessionId);
        string LoginAndGetUserInfo(string accessToken,string ssoId,string domain);
        void Logout();
        bool IsReady();
        string GetAccountId();
        bool RegisterAccountCallback(string pipeName);
    }
}
