/*
 * JSON shape of the client's last handshake message, whose data the server decrypts to confirm the
 * session key.
 */
using System.Text.Json.Serialization;

namespace App.Service.Negotiate.V0100.Protocol;

internal class ClientHandshakeFinished
{
    [JsonPropertyName("op")] public App.Negotiate.Common.OpCode Op { get; set; } =
        App.Negotiate.Common.OpCode.ClientHandshakeFinished;

    [JsonPropertyName("data")] public string? Data { get; set; }
}
