/*
 * Negotiation opcodes grouped by range: 0–3 for version and alert messages, 100–104 for handshake
 * messages, and 200–204 for the handshake messages that carry the V0200 suffix.
 */
namespace App.Negotiate.Common
{
    enum OpCode
    {
        ClientVersion           = 0,
        ServerVersion           = 1,
        ClientAlert             = 2,
        ServerAlert             = 3,
        ClientHello             = 100,
        ServerHello             = 101,
        ClientKeyExchange       = 102,
        ServerKeyExchange       = 103,
        ClientHandshakeFinished = 104,
        ClientHelloV0200        = 200,
        ServerHelloV0200        = 201,
        ClientKeyExchangeV0200  = 202,
        ServerKeyExchangeV0200  = 203,
        ClientHandshakeFinishedV0200 = 204,
    }
}
