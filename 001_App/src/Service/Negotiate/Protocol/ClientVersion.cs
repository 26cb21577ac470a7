/*
 * Message listing the protocol versions a client supports under "ver"; unlike the other messages,
 * Op has no default value.
 */
using System;
using System.Text.Json.Serialization;
using App.Negotiate.Common;

namespace App.Service.Negotiate.Protocol
{

    class ClientVersion
    {
        [JsonPropertyName("op")]
        public OpCode Op
        {
            get;
            set;
        }

        [JsonPropertyName("ver")]
        public Int16[]? Ver
        {
            get;
            set;
        }
    }
}
