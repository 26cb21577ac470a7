/*
 * Starts the account service and wires its parts together. Main chooses the settings file, loads
 * it and takes a named mutex keyed by the pipe name, so a second process for the same pipe exits.
 * It then either hands control to the Windows service manager or runs Start, blocks until SIGINT
 * or SIGTERM and runs Stop. Start registers the storage and cloud providers, seeds base URLs from
 * settings, calibrates time in the background and opens the pipe server.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using App.Cloud.Common;
using App.Pipe;
using App.Storage.Dao;
using App.Storage.Entity;
using App.Utils;

namespace App
{
    /// <summary>
    /// Start of the account service: a Windows service when started by the service manager,
    /// otherwise a console process that runs until SIGINT or SIGTERM.
    /// </summary>
    internal class Program
    {
        private static PipeServer? s_pipeServer;

        internal static int Main(string[] args)
        {
            string configPath = Settings.DefaultPath;
            // Only "--config" followed by an existing file is accepted; a missing file or any
            // other arguments print usage and exit with ErrorParams.
            if (args.Length == 2 && args[0] == "--config" && File.Exists(args[1]))
            {
                configPath = args[1];
            }
            else if (args.Length != 0)
            {
                Console.Error.WriteLine("Usage: App [--config <settings.json>]");
                return (int)ExitCode.ErrorParams;
            }
            Settings.Load(configPath);

            // The Global\ prefix makes the name machine-wide on Windows, so services on different
            // pipes can run side by side while two on one pipe cannot.
            using var mutex = new Mutex(true, @"Global\DsfAccountService_" + Settings.Current.PipeName, out bool createdNew);
            if (!createdNew)
            {
                Logger<Program>.E($"Another service already serves pipe {Settings.Current.PipeName}");
                return (int)ExitCode.MultiProcesses;
            }

            // A non-interactive process on Windows is treated as started by the service manager;
            // Run blocks until the service stops.
            if (OperatingSystem.IsWindows() && !Environment.UserInteractive)
            {
                ServiceBase.Run(new AccountHostService());
                return (int)ExitCode.NormalExit;
            }

            using var stop = new ManualResetEventSlim();
            // Setting Cancel keeps the runtime from ending the process, so Stop still runs after
            // the wait.
            using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, context => { context.Cancel = true; stop.Set(); });
            using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); });
            Start();
            stop.Wait();
            Stop();
            return (int)ExitCode.NormalExit;
        }

        internal static void Start()
        {
            IAccountCacheDao.SetProvider(new AccountCacheDao());
            ICertDao.SetProvider(new CertDao());
            IGlobalUrlDao.SetProvider(new GlobalUrlDao());
            IRandomAccountDao.SetProvider(new RandomAccountDao());
            ISessionCacheDao.SetProvider(new SessionDao());
            ITrustRingKeyInfoDao.SetProvider(new TrustRingKeyInfoDao());
            // This must follow the DAO registration above, since Add goes through the registered
            // provider.
            foreach (var (region, url) in Settings.Current.BaseUrls)
            {
                IGlobalUrlDao.GetProvider()!.Add(new GlobalUrlInfo { RegionCode = region, Url = url, Version = 1 });
            }

            IAccountController.SetProvider(new Cloud.Account.Controller());
            ICertController.SetProvider(new Cloud.Cert.Controller());
            IGlobalUrlController.SetProvider(new Cloud.GlobalUrl.Controller());
            ITimestampController.SetProvider(new Cloud.Timestamp.Controller());
            ITrustRingController.SetProvider(new Cloud.TrustRing.Controller());

            // Runs off the startup path, so a slow timestamp service does not delay the pipe;
            // failures are only logged.
            Task.Run(CalibrateTime);

            s_pipeServer = new PipeServer(Settings.Current.PipeName);
            s_pipeServer.Start();
            Logger<Program>.I($"Account service started on pipe {Settings.Current.PipeName}");
        }

        internal static void Stop()
        {
            s_pipeServer?.Stop();
            Logger<Program>.I("Account service stopped");
        }

        private static void CalibrateTime()
        {
            try
            {
                long timestamp = ITimestampController.GetProvider()!.GetTimestamp();
                // A zero or negative timestamp is treated as no answer and leaves the calibration
                // unchanged.
                if (timestamp > 0)
                {
                    TimeUtil.Calibrate(timestamp);
                    Logger<Program>.D($"Time calibrated to the server: {timestamp}");
                }
            }
            catch (Exception e)
            {
                Logger<Program>.E($"Time calibration failed: {e.ToLoggingString()}");
            }
        }
    }

    /// <summary>
    /// The Windows service host of the same start and stop.
    /// </summary>
    internal class AccountHostService : ServiceBase
    {
        protected override void OnStart(string[] args) => Program.Start();

        protected override void OnStop() => Program.Stop();
    }
}
