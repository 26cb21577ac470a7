/*
 * The numeric values equal those of PeerAccountType in the Account namespace, so the two enums
 * convert by number.
 */
namespace App.Pipe.Protocol
{
    public enum AccountType
    {
        SameAccount         = 0,    //相同账号(SID相同）
        SameGoupAccount     = 1,    //相同账号组(SID不相同，SSOID相同无需二次认证)
        DifferentAccount    = 2,    //不同账号(SSOID不相同)
        InvalidAccount      = 255,  //无效的账号(异常)
    }
}
