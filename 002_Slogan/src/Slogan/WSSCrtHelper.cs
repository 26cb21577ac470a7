using System.Security.Cryptography;
using System.Text;

namespace Slogan
{
    /// <summary>
    /// The key data the client hands to the native websocket server when it starts it
    /// (LoadDll.CS_API_StartWebSocket), derived from the device name set in the application
    /// settings (oafPeerDevName).
    /// </summary>
    public static class WSSCrtHelper
    {
        /// <summary>
        /// SHA-256 of the name's UTF-8 bytes (32 bytes; an unset name counts as empty).
        /// </summary>
        public static byte[] GetCRTI(string name)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(name ?? ""));
            }
        }
    }
}
