/*
 * Pipe request selectors numbered 0–10. Most match IAccountService method names, but
 * GetSessionKey, ParsePeerAccountTypeById and ClearSessionInfo have no selector, and
 * GetSessionResult has no method of the same name.
 */
namespace App.Pipe.Protocol
{
    public enum TargetFunction
    {
        GetAccountHashData          = 0,
        GetNoneAccountHashData      = 1,
        ParsePeerAccountTypeByData  = 2,
        Build                       = 3,
        Process                     = 4,
        GetSessionResult            = 5,
        LoginAndGetUserInfo         = 6,
        Logout                      = 7,
        IsReady                     = 8,
        GetAccountId                = 9,
        RegisterAccountCallback     = 10
    };
}
