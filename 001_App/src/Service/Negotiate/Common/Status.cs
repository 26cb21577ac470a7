/*
 * Step outcome whose values equal those of NegotiateStatus, so the two convert by number.
 */
namespace App.Service.Negotiate.Common
{
    enum Status
    {
        Succeed     = 0,
        Failed      = 1,
        Continuing  = 2,
    }
}
