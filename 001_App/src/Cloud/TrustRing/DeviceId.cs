using System.IO;
using DeviceId;

namespace App.Cloud.TrustRing
{
    internal partial class Controller
    {
        /// <summary>
        /// Stable for this installation: the machine, the user and a token file kept in the data
        /// folder.
        /// </summary>
        private static string GenerateDeviceId()
        {
            return new DeviceIdBuilder()
                .AddMachineName()
                .AddUserName()
                .AddFileToken(Path.Combine(Settings.Current.DataFolder, "device.token"))
                .ToString();
        }
    }
}
