/*
 * Keeps one process-wide table of protocol negotiators keyed by session id and routes peer
 * messages to them. A ClientVersion message creates a server-side negotiator for the highest
 * version both sides support, and a ServerVersion message creates a client-side one for the single
 * version the server chose. The new negotiator handles that first message with a null body before
 * AddNegotiator registers it. Registering first evicts idle negotiators that have no session key
 * and replaces any negotiator already held for the session. Every other opcode goes to the
 * registered negotiator, whose session key and peer account type can then be queried by session
 * id.
 */
using App.Negotiate.Common;
using App.Pipe.Protocol;
using App.Service.Negotiate.Common;
using App.Service.Negotiate.Protocol;
using App.Utils;
using PInvoke;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;


namespace App.Service.Negotiate {
    abstract class Negotiator : IDisposable {
        /// <summary>
        /// Milliseconds, the same unit as the GetTickCount64 values compared in IsExpired.
        /// </summary>
        private static readonly UInt64 s_MessageTimeout = 1000 * 60; // 60 seconds.
        /// <summary>
        /// Static, so all sessions and threads share it; a session id maps to at most one
        /// negotiator at a time.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Negotiator> s_cacheSession = new ConcurrentDictionary<string, Negotiator>();
        /// <summary>
        /// Maps a protocol version to the server and client constructors that take a session id
        /// string; the keys also form the version list that BuildClientVersion advertises.
        /// </summary>
        private static readonly IReadOnlyDictionary<Int16, (ConstructorInfo servCreator, ConstructorInfo cliCreator)> s_supportedVersion = new Dictionary<Int16, (ConstructorInfo, ConstructorInfo)> {
            {0x0100, GetCreator<V0100.NegotiateServer, V0100.NegotiateClient>()},
            {0x0200, GetCreator<V0200.NegotiateServer, V0200.NegotiateClient>()},
        };

        /// <summary>
        /// Each listed type must declare a non-public instance constructor taking one String, since
        /// GetConstructor returns null when no such constructor exists.
        /// </summary>
        private static (ConstructorInfo, ConstructorInfo) GetCreator<T1, T2>() {
            return (
                typeof(T1).GetConstructor(
                    BindingFlags.NonPublic | BindingFlags.CreateInstance | BindingFlags.Instance,
                    null,
                    [typeof(String)],
                    null
                )!,

                typeof(T2).GetConstructor(
                    BindingFlags.NonPublic | BindingFlags.CreateInstance | BindingFlags.Instance,
                    null,
                    [typeof(String)],
                    null
                )!
            );
        }

        /// <summary>
        /// Returns null for a missing message or a missing version list, and for a list with no
        /// supported entry.
        /// </summary>
        private static Negotiator? CreateServer(String sessionId, ClientVersion? clientVersion) {
            if (clientVersion?.Ver == null)
            {
                Logger<Negotiator>.E("Bad message as ClientVersion ignored", nameof(CreateServer));
                return null;
            }

            // Tries the offered versions from highest to lowest, so the first hit is the highest
            // common version: an offer of [0x0100, 0x0300, 0x0200] skips 0x0300 and creates the
            // 0x0200 server.
            foreach (Int16 ver in clientVersion.Ver.OrderByDescending(p => p)) {
                if (s_supportedVersion.TryGetValue(ver, out (ConstructorInfo servCreator, ConstructorInfo cliCreator) ctors)) {
                    return (Negotiator)ctors.servCreator.Invoke([sessionId]);
                }
            }

            Logger<Negotiator>.E("Client protocol version for session " + sessionId + " not supported: [" + String.Join(", ", Array.ConvertAll(clientVersion.Ver, i => i.ToString("X4"))) + "]", nameof(CreateServer));
            return null;
        }

        /// <summary>
        /// No fallback: if the one version named by the server is not in the table, null is
        /// returned.
        /// </summary>
        private static Negotiator? CreateClient(String sessionId, ServerVersion? serverVersion)
        {
            if (serverVersion == null)
            {
                Logger<Negotiator>.E("Bad message as ServerVersion ignored", nameof(CreateClient));
                return null;
            }

            if (s_supportedVersion.TryGetValue(serverVersion.Ver, out (ConstructorInfo servCreator, ConstructorInfo cliCreator) ctors))
            {
                return (Negotiator)ctors.cliCreator.Invoke([sessionId]);
            }

            Logger<Negotiator>.E($"Server protocol version for session {sessionId} not supported: {serverVersion.Ver:X4}", nameof(CreateClient));
            return null;
        }

        /// <summary>
        /// Disposes the negotiator it removes; a second call for the same id only logs an error.
        /// </summary>
        internal static void RemoveNegotiator(String sessionId) {
            if (s_cacheSession.TryRemove(sessionId, out Negotiator? negotiator)) {
                negotiator.Dispose();
                Logger<Negotiator>.D("Negotiator for session " + sessionId + " removed");
            } else {
                Logger<Negotiator>.E("Not found session " + sessionId, nameof(RemoveNegotiator));
            }
        }

        private void UpdateActiveTime() {
            _lastActiveTime  = Kernel32.GetTickCount64();
        }

        /// <summary>
        /// Returns false if another negotiator takes the session id between the removal below and
        /// TryAdd, leaving the caller to dispose the new instance.
        /// </summary>
        private static Boolean AddNegotiator(String sessionId, Negotiator negotiator)
        {
            UInt64 now = Kernel32.GetTickCount64();

            // ToArray snapshots the expired entries so that removals do not run while the
            // dictionary is being enumerated.
            foreach (KeyValuePair<String, Negotiator> pair in s_cacheSession.Where(p => p.Value.IsExpired(now)).ToArray())
            {
                if (s_cacheSession.TryRemove(pair.Key, out Negotiator? removed))
                {
                    // The key may have been refilled by a newer negotiator after the snapshot, in
                    // which case that one was removed instead.
                    if (removed == pair.Value) // Make sure remove really successful
                    {
                        Logger<Negotiator>.D("Expired negotiator " + pair.Key + " removed");
                        pair.Value.Dispose();
                    }
                    else
                    {
                        // Puts the wrongly removed negotiator back; if the slot was filled again
                        // meanwhile, it is disposed.
                        if (!s_cacheSession.TryAdd(pair.Key, removed))
                        {
                            removed.Dispose();
                        }
                    }
                }
            }

            // This is the main cause of the race condition that C# does not provide an official API
            // to remove an item if and ONLY if the item has specified value
            if (s_cacheSession.TryRemove(sessionId, out Negotiator? nego))
            {
                Logger<Negotiator>.D("Existing negotiator on session " + sessionId + " reset");
                nego.Dispose();
            }

            return s_cacheSession.TryAdd(sessionId, negotiator);
        }

        /// <summary>
        /// The idle timer starts at construction, so a negotiator that never receives a message
        /// expires 60 seconds after it was created.
        /// </summary>
        protected Negotiator(String sessionId, Int16 version) {
            _lastActiveTime = Kernel32.GetTickCount64();
            _sessionId = sessionId;
            _version = version;
        }

        protected static byte[] GetBytes(String str)
        {
            return Encoding.UTF8.GetBytes(str);
        }

        /// <summary>
        /// Side effect: removes and disposes whatever negotiator is registered for this session,
        /// including this one, so the caller must not use it afterwards; a null resp becomes an
        /// empty array.
        /// </summary>
        protected Tuple<Status, byte[]> BuildFailure(String? hint = null, byte[]? resp = null) {
            if (!String.IsNullOrEmpty(hint)) {
                Logger<Negotiator>.E(hint, nameof(BuildFailure));
            }

            RemoveNegotiator(GetSessionId());

            if (resp == null) {
                resp = [];
            }

            return Tuple.Create(Status.Failed, resp);
        }

        /// <summary>
        /// The alert is serialized to JSON and returned as UTF-8 bytes, with Op already defaulting
        /// to ServerAlert.
        /// </summary>
        protected static byte[] BuildServerAlert(ErrorCode error) {
            return GetBytes(JSON.ToJson(new ServerAlert() { Error = error }));
        }

        protected static byte[] BuildClientAlert(ErrorCode error) {
            return GetBytes(JSON.ToJson(new ClientAlert() { Error = error }));
        }

        protected Int16 GetProtocolVersion() {
            return _version;
        }

        internal String GetSessionId() {
            return _sessionId;
        }

        // If return:
        // 1. null - means error, Negotiator should be disposed.
        // 2. Size == 0 - means success but no more response.
        // 3. Size != 0 - normal process.
        internal static Tuple<Status, byte[]>? HandlePeerMessage(String sessionId, OpCode opcode, byte[]? message) {
            // A version opcode always builds a new negotiator, even when one already exists for
            // the session; AddNegotiator then disposes the old one.
            if (opcode == OpCode.ClientVersion) {
                if (CreateServer(sessionId, JSON.FromJson<ClientVersion>(message)).Take(out Negotiator negotiator) is { } newNego) {
                    // The first step runs before registration; if it yields null or registration
                    // fails, the new negotiator is disposed and never becomes reachable.
                    if (newNego.HandlePeerMessage(opcode, null).Take(out Tuple<Status, byte[]> response) == null || !AddNegotiator(sessionId, newNego)) {
                        Logger<Negotiator>.E("Negotiation server discarded", nameof(HandlePeerMessage));
                        newNego.Dispose();
                        return null;
                    }

                    Logger<Negotiator>.D($"Server instance of version {newNego.GetProtocolVersion():X4} for session {sessionId} created");
                    return response;
                } else {
                    // Unsupported or unreadable versions get a ProtocolVersionMismatch alert, and
                    // nothing is registered for the session.
                    return Tuple.Create(Status.Failed, Encoding.UTF8.GetBytes(JSON.ToJson(new ServerAlert() { Error = ErrorCode.ProtocolVersionMismatch})));
                }
            } else if (opcode == OpCode.ServerVersion) {
                if (CreateClient(sessionId, JSON.FromJson<ServerVersion>(message)).Take(out Negotiator newNego) is { } negotiator) {
                    if (negotiator.HandlePeerMessage(opcode, null).Take(out Tuple<Status, byte[]> response) == null || !AddNegotiator(sessionId, negotiator)) {
                        Logger<Negotiator>.E("Negotiation client discarded", nameof(HandlePeerMessage));
                        negotiator.Dispose();
                        return null;
                    }

                    Logger<Negotiator>.D($"Client instance of version {negotiator.GetProtocolVersion():X4} for session {sessionId} created");
                    return response;
                } else {
                    return Tuple.Create(Status.Failed, Encoding.UTF8.GetBytes(JSON.ToJson(new ClientAlert() { Error = ErrorCode.ProtocolVersionMismatch})));
                }
            } else if (s_cacheSession.TryGetValue(sessionId, out Negotiator? nego)) {
                Logger<Negotiator>.D("Negotiator for session " + sessionId + " found");
                nego.UpdateActiveTime();
                return nego.HandlePeerMessage(opcode, message);
            } else {
                // An unknown session yields null, so no reply is sent.
                Logger<Negotiator>.E($"Negotiator for session {sessionId} not found, message dropped with length={message?.Length}", nameof(HandlePeerMessage));
                return null;
            }
        }

        /// <summary>
        /// An unknown session reports DifferentAccount, cast to Int32.
        /// </summary>
        internal static Int32 GetPeerAccountType(String sessionId) {
            AccountType ret = AccountType.DifferentAccount;

            if (s_cacheSession.TryGetValue(sessionId, out Negotiator? nego)) {
                ret = nego.GetPeerAccountType();
            }

            Logger<Negotiator>.D($"On session {sessionId}, GetPeerAccountType() returns {ret}");
            return (Int32)ret;
        }

        /// <summary>
        /// Null when the session is unknown or its negotiator has no key yet.
        /// </summary>
        internal static byte[]? GetSessionKey(String sessionId) {
            Byte[]? ret = null;

            if (s_cacheSession.TryGetValue(sessionId, out Negotiator? nego)) {
                ret = nego.GetSessionKey();
            }
            Logger<Negotiator>.D("On session " + sessionId + ", GetSessionKey called");
            return ret;
        }

        /// <summary>
        /// With the current table this advertises [0x0100, 0x0200]; CreateServer sorts the list, so
        /// its order does not matter.
        /// </summary>
        internal static byte[] BuildClientVersion() {
            ClientVersion cliVersion = new ClientVersion {
                Ver = [.. s_supportedVersion.Keys]
            };

            Logger<Negotiator>.D("ClientVersion built");
            return GetBytes(JSON.ToJson(cliVersion));
        }

        internal abstract AccountType GetPeerAccountType();

        internal abstract byte[]? GetSessionKey();
        protected abstract Tuple<Status, byte[]>? HandlePeerMessage(OpCode opcode, byte[]? message);
        public abstract void Dispose();

        /// <summary>
        /// Only negotiators without a session key expire: one last active at 5,000 ms counts as
        /// expired at 65,000 ms, while one holding a key stays until it is removed.
        /// </summary>
        internal Boolean IsExpired(UInt64 now) => GetSessionKey() == null && now >= _lastActiveTime + s_MessageTimeout;
        private UInt64 _lastActiveTime;
        private readonly String _sessionId;
        private readonly Int16 _version;
    }
}
