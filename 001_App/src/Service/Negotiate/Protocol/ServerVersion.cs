/*
 * Message carrying the single protocol version a server chose under "ver", with Op defaulting to
 * ServerVersion.
 */
using System;
using System.Text.Json.Serialization;
using App.Negotiate.Common;

namespace App.Service.Negotiate.Protocol
{

    class ServerVersion
    {
        [JsonPropertyName("op")]
        public OpCode Op
        {
            get;
            set;
        } = OpCode.ServerVersion;

        [JsonPropertyName("ver")]
        public Int16 Ver
        {
            get;
            set;
        }
    }
}
