using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace App
{
    /// <summary>
    /// Settings of the service, read from appsettings.json next to the executable or from the file
    /// named by --config. Missing keys keep their defaults.
    /// </summary>
    internal class Settings
    {
        /// <summary>
        /// Name of the pipe that serves IAccountService.
        /// </summary>
        public string PipeName { get; set; } = "DsfAccountService";

        /// <summary>
        /// Folder of the database, the logs and, off Windows, the protection key.
        /// </summary>
        public string DataFolder { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DistributedSecurityFramework");

        /// <summary>
        /// ISO 3166-1 code of the home region off Windows; empty means the OS region.
        /// </summary>
        public string HomeRegion { get; set; } = "";

        /// <summary>
        /// Base URL per region code, seeded into the URL table at start.
        /// </summary>
        public Dictionary<string, string> BaseUrls { get; set; } = new();

        /// <summary>
        /// Address of the config service that GlobalUrlWorker asks for the base URLs when none is
        /// seeded.
        /// </summary>
        public string ConfigUrl { get; set; } = "";

        internal static Settings Current { get; private set; } = new();

        internal static string DefaultPath => Path.Combine(AppContext.BaseDirectory, "appsettings.json");

        internal static void Load(string path)
        {
            Current = File.Exists(path) ? JsonSerializer.Deserialize<Settings>(File.ReadAllText(path)) ?? new() : new();
            Directory.CreateDirectory(Current.DataFolder);
        }
    }
}
