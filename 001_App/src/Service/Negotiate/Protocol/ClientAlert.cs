/*
 * Error message a client sends, serialized as "op" and "error"; Op defaults to ClientAlert so the
 * sender only sets the error code.
 */
using System.Text.Json.Serialization;
using App.Negotiate.Common;
using App.Service.Negotiate.Common;

namespace App.Service.Negotiate.Protocol
{
    class ClientAlert
    {

        [JsonPropertyName("op")]
        public OpCode Op
        {
            get;
            set;
        } = OpCode.ClientAlert;

        [JsonPropertyName("error")]
        public ErrorCode Error
        {
            get;
            set;
        }
    }
}
