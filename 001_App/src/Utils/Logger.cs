/*
 * Routes all logging through one Serilog logger built on first use, which writes to the console
 * and to daily rolling files in the data folder. Logger<T> supplies the type's full name as a tag,
 * and each message is prefixed with the process id and that tag.
 */
using System;
using System.IO;
using System.Diagnostics;
using Serilog;
using Serilog.Core;
using Serilog.Events;
 
// https://serilog.net/
namespace App.Utils
{
  internal static class SeriLogger
  {
    private static readonly Logger s_logger;

    static SeriLogger()
    {
      String dataFolder = Settings.Current.DataFolder;
      // The folder is created before the file sink is configured; at most 30 files are retained,
      // each rolled over at 209715200 bytes (200 MiB).
      Directory.CreateDirectory(dataFolder);
      s_logger = new LoggerConfiguration()
          .MinimumLevel.Debug()
          .WriteTo.Console(LogEventLevel.Verbose,
            outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
          .WriteTo.File(Path.Combine(dataFolder, "DSFServerLog-.txt"),
            LogEventLevel.Verbose, rollingInterval: RollingInterval.Day,
            outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
            fileSizeLimitBytes: 209715200L, rollOnFileSizeLimit: true,
            retainedFileCountLimit: 30)
          .CreateLogger();
    }

    public static void I(string tag, string content)
    {
      s_logger.Information(string.Format("[{0}:{1}] {2}", Process.GetCurrentProcess().Id, tag, content));
    }

    public static void D(string tag, string content)
    {
      s_logger.Debug(string.Format("[{0}:{1}] {2}", Process.GetCurrentProcess().Id, tag, content));
    }

    public static void E(string tag, string content)
    {
      s_logger.Error(string.Format("[{0}:{1}] {2}", Process.GetCurrentProcess().Id, tag, content));
    }

    public static void F(string tag, string content)
    {
      s_logger.Fatal(string.Format("[{0}:{1}] {2}", Process.GetCurrentProcess().Id, tag, content));
    }
  }

  public static class Logger<T>
  {
    public static void I(string content) => SeriLogger.I(typeof(T).FullName, content);

    public static void D(string content) => SeriLogger.D(typeof(T).FullName, content);

    /// <summary>
    /// Error messages also carry the calling member's name through CallerMemberName, so a tag reads
    /// like "App.Utils.EcUtil:DecodeRfc5480PublicKey".
    /// </summary>
    public static void E(string content, [System.Runtime.CompilerServices.CallerMemberName] string caller = "") => SeriLogger.E(typeof(T).FullName + ":" + caller, content);

    public static void F(string content) => SeriLogger.F(typeof(T).FullName, content);
  }
}
