/*
 * Error message a server sends, serialized as "op" and "error"; Op defaults to ServerAlert so the
 * sender only sets the error code.
 */
using System.Text.Json.Serialization;
using App.Service.Negotiate.Common;
using App.Negotiate.Common;

namespace App.Service.Negotiate.Protocol
{
    class ServerAlert
    {
        [JsonPropertyName("op")]
        public OpCode Op
        {
            get;
            set;
        } = OpCode.ServerAlert;

        [JsonPropertyName("error")]
        public ErrorCode Error
        {
            get;
            set;
        }
    }
}
