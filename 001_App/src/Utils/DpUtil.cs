/*
 * Seals secrets for the current user so they can be stored and later restored. On Windows, Protect
 * and Unprotect call the NCrypt data protection API with a "LOCAL=user" descriptor, copying data
 * through unmanaged buffers that are freed in finally blocks. Elsewhere both fall back to
 * AesUtil's framed AES-GCM format under a 32-byte key created once in the data folder. A blob made
 * on one path can only be read back on the same path.
 */
using System;
using System.Runtime.InteropServices;

namespace App.Utils {
    class 
    DpUtil {
        [DllImport("ncrypt.dll")]
        private static extern uint NCryptCreateProtectionDescriptor(
            [In, MarshalAs(UnmanagedType.LPWStr)] string pwszDescriptorString,
            uint dwFlags,
            out IntPtr phDescriptor
        );

        [DllImport("ncrypt.dll")]
        private static extern uint NCryptProtectSecret(
            IntPtr hDescriptor,
            uint dwFlags,
            [In] IntPtr pbData,
            uint cbData,
            IntPtr pMemPara,
            IntPtr hWnd,
            out IntPtr ppbProtectedBlob,
            out uint pcbProtectedBlob
        );

        [DllImport("ncrypt.dll")]
        private static extern uint NCryptUnprotectSecret(
            out IntPtr phDescriptor,
            uint dwFlags,
            [In] IntPtr pbProtectedBlob,
            uint cbProtectedBlob,
            IntPtr pMemPara,
            IntPtr hWnd,
            out IntPtr ppbData,
            out uint pcbData
        );

        [DllImport("ncrypt.dll")]
        public static extern uint NCryptCloseProtectionDescriptor(
            IntPtr hDescriptor
        );

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LocalFree(IntPtr hMem);

        /// <summary>
        /// Protection descriptor rule limiting unprotection to the same user on the local machine.
        /// </summary>
        private static readonly string s_locality = "LOCAL=user";

        private static readonly object s_keyLock = new object();

        /// <summary>
        /// Off Windows the secrets are sealed with AES-GCM under a random key kept in the data
        /// folder, readable by the owner only.
        /// </summary>
        private static byte[] GetFileKey() {
            // The lock keeps two threads from both finding the file missing and racing to create
            // it.
            lock (s_keyLock) {
                var path = System.IO.Path.Combine(Settings.Current.DataFolder, "dsf_protect.key");
                if (!System.IO.File.Exists(path)) {
                    using var file = new System.IO.FileStream(path, new System.IO.FileStreamOptions {
                        Mode = System.IO.FileMode.CreateNew, Access = System.IO.FileAccess.Write,
                        UnixCreateMode = System.IO.UnixFileMode.UserRead | System.IO.UnixFileMode.UserWrite,
                    });
                    // A 32-byte key means AesGcm runs with a 256-bit key.
                    file.Write(RndUtil.GenRandom(32));
                }
                // Read back from disk on every call rather than cached.
                return System.IO.File.ReadAllBytes(path);
            }
        }

        /// <summary>
        /// Null or empty input is rejected with null; every failure below is also reported as null.
        /// </summary>
        internal static byte[] Protect(byte[] message) {
            if (message == null || message.Length == 0) {
                Logger<DpUtil>.E("Invalid parameter");
                return null;
            }
            if (!OperatingSystem.IsWindows()) {
                return AesUtil.EncryptGcm(GetFileKey(), message);
            }
            // A nonzero status means failure; the result is returned before any unmanaged memory
            // is allocated.
            if (Ref.Take(NCryptCreateProtectionDescriptor(s_locality, 0, out var descriptor), out var retVal) != 0) {
                Logger<DpUtil>.E($"Failed to create protection descriptor, error={retVal}");
                return null;
            }

            var pbData = IntPtr.Zero;
            var pbProtectedBlob = IntPtr.Zero;
            try {
                // NCrypt takes unmanaged pointers, so the secret is copied out of the managed
                // array first.
                pbData = Marshal.AllocHGlobal(message.Length);
                Marshal.Copy(message, 0, pbData, message.Length);
                if (Ref.Take(NCryptProtectSecret(
                        descriptor,
                        0,
                        pbData,
                        (uint)message.Length,
                        IntPtr.Zero,
                        IntPtr.Zero,
                        out pbProtectedBlob,
                        out var len), out retVal) != 0) {
                    Logger<DpUtil>.E($"Failed to protect data, error={retVal}");
                    return null;
                }
                var binaryProtected = new byte[len];
                Marshal.Copy(pbProtectedBlob, binaryProtected, 0, (int)len);
                return binaryProtected;
            } catch (Exception e) {
                Logger<DpUtil>.E(e.ToLoggingString());
                return null;
            } finally {
                // Runs on every exit, including the early failure return; the blob is
                // NCrypt-allocated and freed with LocalFree, while pbData came from AllocHGlobal.
                LocalFree(pbProtectedBlob);
                Marshal.FreeHGlobal(pbData);
                NCryptCloseProtectionDescriptor(descriptor);
            }
        }

        /// <summary>
        /// The Windows path reads NCrypt blobs and the other path reads the framed AES-GCM form
        /// from AesUtil.EncryptGcm.
        /// </summary>
        internal static byte[] Unprotect(byte[] message) {
            if (message == null || message.Length == 0) {
                Logger<DpUtil>.E("Invalid parameter");
                return null;
            }
            if (!OperatingSystem.IsWindows()) {
                return AesUtil.DecryptGcm(GetFileKey(), message);
            }

            var pbProtected = IntPtr.Zero;
            var pbClear = IntPtr.Zero;
            try {
                pbProtected = Marshal.AllocHGlobal(message.Length);
                Marshal.Copy(message, 0, pbProtected, message.Length);
                // The descriptor is recovered from the blob itself, so none is created here.
                if (Ref.Take(NCryptUnprotectSecret(
                        out var hDescriptor,
                        0,
                        pbProtected,
                        (uint)message.Length,
                        IntPtr.Zero,
                        IntPtr.Zero,
                        out pbClear,
                        out var cbData), out var retVal) != 0) {
                    Logger<DpUtil>.E($"Failed to unprotect data, error={retVal}");
                    return null;
                }
                var binaryUnprotected = new byte[cbData];
                Marshal.Copy(pbClear, binaryUnprotected, 0, (int)cbData);
                return binaryUnprotected;
            } catch (Exception e) {
                Logger<DpUtil>.E(e.ToLoggingString());
                return null;
            } finally {
                // Frees the NCrypt-allocated plaintext and the copied input on every exit.
                LocalFree(pbClear);
                Marshal.FreeHGlobal(pbProtected);
            }
        }
    }
}
