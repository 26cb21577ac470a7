/*
 * JSON message in which the client confirms the session key, carrying under "ets" a Base64
 * timestamp encrypted with that key.
 */
using System.Text.Json.Serialization;
using App.Negotiate.Common;
using static App.Negotiate.Common.OpCode;

namespace App.Service.Negotiate.V0200.Protocol
{
    internal class ClientHandshakeFinished
    {
        [JsonPropertyName("op")]
        public OpCode Op { get; set; } = ClientHandshakeFinishedV0200;

        [JsonPropertyName("ets")]
        public string EncTimeStamp { get; set; }
    }
}
