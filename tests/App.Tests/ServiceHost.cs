/*
 * Runs the built account service as a child dotnet process and talks to it over its named pipe.
 * The constructor writes a settings file into a new temporary data folder and starts the process,
 * and Start returns only once the pipe accepts a connection. Call opens a new connection for each
 * request, while Exchange performs one length-prefixed protobuf round trip on any stream, so a
 * test holding its own stream can send several. Stop, Restart and Dispose end the process, and
 * Dispose also removes the data folder.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using App.Pipe.Protocol;
using Google.Protobuf;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// The account service started from its build output, with its own pipe, data folder and
    /// settings file, driven through its pipe.
    /// </summary>
    internal sealed class ServiceHost : IDisposable
    {
        /// <summary>
        /// Path of the service's entry assembly, kept as assembly metadata under AppPath; First
        /// throws when no such entry exists.
        /// </summary>
        private static readonly string s_appPath = typeof(ServiceHost).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>().First(p => p.Key == "AppPath").Value;

        private System.Diagnostics.Process _process;

        /// <summary>
        /// A new GUID per host keeps pipe names apart when several hosts run side by side.
        /// </summary>
        public string PipeName { get; } = "dsf-test-" + Guid.NewGuid().ToString("N");
        public string DataFolder { get; } = Directory.CreateTempSubdirectory("dsf-test-").FullName;
        public string ConfigPath => Path.Combine(DataFolder, "settings.json");

        /// <summary>
        /// baseUrl is seeded for region SG, the home region; configUrl is the config service.
        /// </summary>
        public ServiceHost(string baseUrl = null, string configUrl = null)
        {
            // The anonymous object's member names become the JSON keys; without baseUrl, BaseUrls
            // is an empty map, so no region has a cloud URL.
            File.WriteAllText(ConfigPath, JsonSerializer.Serialize(new
            {
                PipeName,
                DataFolder,
                HomeRegion = "SG",
                BaseUrls = baseUrl == null ? new Dictionary<string, string>() : new Dictionary<string, string> { ["SG"] = baseUrl },
                ConfigUrl = configUrl ?? "",
            }));
            Start();
        }

        public static System.Diagnostics.Process Run(params string[] args)
        {
            // Output is redirected and read asynchronously with no handler, which drains it so the
            // child never blocks on a full pipe.
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            info.ArgumentList.Add(s_appPath);
            args.ToList().ForEach(info.ArgumentList.Add);
            var process = System.Diagnostics.Process.Start(info);
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        public void Start()
        {
            _process = Run("--config", ConfigPath);
            // Connecting and closing at once is the readiness wait; Connect throws after 20
            // seconds if the pipe never appears.
            using var pipe = Connect();
        }

        /// <summary>
        /// kill from libc, so Stop works only on Unix-like systems.
        /// </summary>
        [DllImport("libc", SetLastError = true)]
        private static extern int kill(int pid, int signal);

        /// <summary>
        /// Stops the service with SIGTERM and returns its exit code.
        /// </summary>
        public int Stop()
        {
            kill(_process.Id, 15);
            Assert.True(_process.WaitForExit(20000), "service did not stop");
            return _process.ExitCode;
        }

        public void Restart()
        {
            Assert.Equal((int)ExitCode.NormalExit, Stop());
            Start();
        }

        private NamedPipeClientStream Connect()
        {
            var pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut);
            pipe.Connect(20000);
            return pipe;
        }

        public PipeResponse Call(TargetFunction function, PipeRequest request = null)
        {
            request ??= new PipeRequest();
            // The function number is written into the caller's request object itself.
            request.Function = (int)function;
            using var pipe = Connect();
            return Exchange(pipe, request);
        }

        public static PipeResponse Exchange(Stream pipe, PipeRequest request)
        {
            // Framing in both directions is a 4-byte little-endian length followed by the protobuf
            // bytes; a 10-byte request goes out as 0A 00 00 00, then its 10 bytes.
            byte[] frame = request.ToByteArray();
            var header = new byte[4];
            BinaryPrimitives.WriteInt32LittleEndian(header, frame.Length);
            pipe.Write(header);
            pipe.Write(frame);
            // The header buffer is reused for the reply's length; ReadExactly throws if the pipe
            // closes early.
            pipe.ReadExactly(header);
            var reply = new byte[BinaryPrimitives.ReadInt32LittleEndian(header)];
            pipe.ReadExactly(reply);
            return PipeResponse.Parser.ParseFrom(reply);
        }

        public PipeResponse Login(string token, string ssoId = "", string domain = "test.local")
        {
            return Call(TargetFunction.LoginAndGetUserInfo, new PipeRequest { AccessToken = token, SsoId = ssoId, Domain = domain });
        }

        public PipeResponse Process(string sessionId, ByteString data)
        {
            return Call(TargetFunction.Process, new PipeRequest { SessionId = sessionId, Data = data });
        }

        public void Dispose()
        {
            // After Stop the process has already exited, so only a service that is still running
            // is killed here.
            if (!_process.HasExited)
            {
                _process.Kill();
                _process.WaitForExit();
            }
            try
            {
                // Setting DSF_KEEP keeps the folder for inspection; an IOException, for example
                // from a file still in use, is ignored.
                if (Environment.GetEnvironmentVariable("DSF_KEEP") == null) Directory.Delete(DataFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
