/*
 * Negotiation failure reasons; 255 is the general failure, kept apart from the specific codes 0–3.
 */
namespace App.Service.Negotiate.Common
{
    enum ErrorCode
    {
        AccountTypeMismatch     = 0,
        AccountNotLoggedIn      = 1,
        ProtocolVersionMismatch = 2,
        CertificateOutOfDate    = 3,
        NegotiationFailure      = 255,
    }
}
