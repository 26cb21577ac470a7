/*
 * Runs the accept loop and the per-connection handling for the account pipe. Start creates the
 * first instance and launches AcceptAsync. That loop waits on one instance at a time, creates the
 * next as soon as a client connects and hands the connected stream to Serve on the thread pool.
 * Serve reads frames until the client closes, decodes each PipeRequest, dispatches it through
 * Handle to the AccountService instance and writes back the PipeResponse. Stop cancels the token
 * and waits for the accept loop, but not for connections still being served.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Account;
using App.Pipe.Protocol;
using App.Service;
using App.Service.Interface;
using App.Utils;
using Google.Protobuf;

namespace App.Pipe
{
    /// <summary>
    /// Serves IAccountService on a named pipe. Every frame is a 4-byte little-endian length and a
    /// protobuf message: PipeRequest in, PipeResponse out. A client may send several requests on
    /// one connection; each is answered before the next is read.
    /// </summary>
    internal class PipeServer
    {
        private readonly string _name;
        /// <summary>
        /// The accept loop returns only after this token is cancelled.
        /// </summary>
        private readonly CancellationTokenSource _stop = new();
        private Task? _acceptLoop;

        internal PipeServer(string name)
        {
            _name = name;
        }

        internal void Start()
        {
            // The first instance is created here, so clients can connect once Start returns.
            _acceptLoop = AcceptAsync(CreateInstance(), _stop.Token);
        }

        internal void Stop()
        {
            _stop.Cancel();
            try
            {
                // A fault of the loop surfaces here as AggregateException and is swallowed, so
                // Stop does not throw from it.
                _acceptLoop?.Wait();
            }
            catch (AggregateException)
            {
            }
        }

        private NamedPipeServerStream CreateInstance()
        {
            // The service runs as LocalSystem; signed-in users' clients need read and write.
            if (OperatingSystem.IsWindows())
            {
                var security = new PipeSecurity();
                security.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null), PipeAccessRights.FullControl, AccessControlType.Allow));
                security.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null), PipeAccessRights.ReadWrite, AccessControlType.Allow));
                // MaxAllowedServerInstances lets each accepted client keep its own instance while
                // a new one listens; buffer sizes of 0 leave them to the system.
                return NamedPipeServerStreamAcl.Create(_name, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 0, 0, security);
            }
            return new NamedPipeServerStream(_name, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }

        private async Task AcceptAsync(NamedPipeServerStream pipe, CancellationToken token)
        {
            while (true)
            {
                try
                {
                    // Cancellation throws here; the unconnected instance is then disposed and the
                    // loop ends.
                    await pipe.WaitForConnectionAsync(token);
                }
                catch (OperationCanceledException)
                {
                    pipe.Dispose();
                    return;
                }
                // The next instance is made before the connected one can be closed: on Unix the
                // listening socket closes with the last instance, and with it the clients waiting in it.
                var client = pipe;
                pipe = CreateInstance();
                // On Windows only Authenticode-signed clients are served.
                if (OperatingSystem.IsWindows() && !TrustUtil.VerifyPipeClient(client, (HashSet<string>)null))
                {
                    Logger<PipeServer>.E("Pipe client refused: not signed");
                    // A refused client is closed without any response frame.
                    client.Dispose();
                }
                else
                {
                    // Serve is not awaited, so a slow client does not hold up the accepting of the
                    // next one.
                    _ = Task.Run(() => Serve(client));
                }
            }
        }

        private static void Serve(NamedPipeServerStream pipe)
        {
            using (pipe)
            {
                try
                {
                    // One response is written for each request, in order; the loop ends when
                    // ReadFrame returns null at a clean close.
                    while (ReadFrame(pipe) is byte[] frame)
                    {
                        WriteFrame(pipe, ProtobufUtil.Serialize(Handle(ProtobufUtil.Deserialize<PipeRequest>(frame))));
                    }
                }
                catch (Exception e)
                {
                    // A truncated frame, a malformed message or a broken pipe ends only this
                    // connection, and the using block closes it.
                    Logger<PipeServer>.E($"Pipe client dropped: {e.ToLoggingString()}");
                }
            }
        }

        /// <summary>
        /// Null from the service gives ok=false with no data; an exception gives ok=false and its
        /// message in error.
        /// </summary>
        internal static PipeResponse Handle(PipeRequest request)
        {
            IAccountService service = AccountService.GetInstance();
            var response = new PipeResponse();
            try
            {
                // A function code with no case falls to default and returns ok=false with an error
                // text.
                switch ((TargetFunction)request.Function)
                {
                    case TargetFunction.GetAccountHashData:
                        SetData(response, service.GetAccountHashData(request.Length));
                        break;
                    case TargetFunction.GetNoneAccountHashData:
                        SetData(response, service.GetNoneAccountHashData(request.Length));
                        break;
                    case TargetFunction.ParsePeerAccountTypeByData:
                        response.Value = (int)(PeerAccountType)service.ParsePeerAccountTypeByData(request.Data.ToByteArray());
                        response.Ok = true;
                        break;
                    case TargetFunction.Build:
                        SetData(response, service.Build(request.SessionId));
                        break;
                    case TargetFunction.Process:
                        var result = service.Process(request.SessionId, request.Data.ToByteArray());
                        // Process returns a status and data; ok follows the data alone, not the
                        // status.
                        response.Status = (int)(NegotiateStatus)result.Item1;
                        SetData(response, result.Item2);
                        break;
                    case TargetFunction.GetSessionResult:
                        SetData(response, service.GetSessionKey(request.SessionId));
                        // SetData sets ok from the session key alone, while the peer type is put
                        // in value either way.
                        response.Value = (int)(PeerAccountType)service.ParsePeerAccountTypeById(request.SessionId);
                        break;
                    case TargetFunction.LoginAndGetUserInfo:
                        response.Text = service.LoginAndGetUserInfo(request.AccessToken, request.SsoId, request.Domain);
                        response.Ok = true;
                        break;
                    case TargetFunction.Logout:
                        service.Logout();
                        response.Ok = true;
                        break;
                    case TargetFunction.IsReady:
                        response.Ok = service.IsReady();
                        break;
                    case TargetFunction.GetAccountId:
                        // A null account id is sent as an empty string, because protobuf string
                        // fields cannot hold null.
                        response.Text = service.GetAccountId() ?? "";
                        response.Ok = true;
                        break;
                    case TargetFunction.RegisterAccountCallback:
                        response.Ok = service.RegisterAccountCallback(request.PipeName);
                        break;
                    default:
                        response.Error = $"Unknown function {request.Function}";
                        break;
                }
            }
            catch (Exception e)
            {
                Logger<PipeServer>.E($"Function {request.Function} failed: {e.ToLoggingString()}");
                response.Ok = false;
                // ok is forced to false even if a case had already set it before throwing, as
                // GetSessionResult can after SetData.
                response.Error = e.Message;
            }
            return response;
        }

        private static void SetData(PipeResponse response, byte[]? data)
        {
            response.Ok = data != null;
            if (data != null)
            {
                // An empty array still gives ok=true, with empty data.
                response.Data = ByteString.CopyFrom(data);
            }
        }

        /// <summary>
        /// Null when the client closed the pipe before a new frame.
        /// </summary>
        internal static byte[]? ReadFrame(Stream stream)
        {
            var header = new byte[4];
            // Zero bytes means the client closed between frames; one to three bytes means it
            // closed partway through the header.
            int read = stream.ReadAtLeast(header, header.Length, throwOnEndOfStream: false);
            if (read == 0)
            {
                return null;
            }
            if (read < header.Length)
            {
                throw new EndOfStreamException("Truncated frame length");
            }
            // Little-endian header: 10 00 00 00 announces a 16-byte frame. ReadExactly throws
            // EndOfStreamException if fewer bytes arrive.
            var frame = new byte[BinaryPrimitives.ReadInt32LittleEndian(header)];
            stream.ReadExactly(frame);
            return frame;
        }

        internal static void WriteFrame(Stream stream, byte[] frame)
        {
            var header = new byte[4];
            BinaryPrimitives.WriteInt32LittleEndian(header, frame.Length);
            stream.Write(header);
            stream.Write(frame);
            // Flushed after each frame, so the response is not left in a buffer while the server
            // waits for the next request.
            stream.Flush();
        }
    }
}
