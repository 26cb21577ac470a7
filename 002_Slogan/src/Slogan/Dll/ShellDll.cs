/*
 * Loads a native DLL from the application's base directory, keeps its handle in one shared
 * ShellLoadDll, and calls its StartGetFileFromShell export through a marshalled function pointer.
 * ShellConstantMethod forwards static calls to that instance; LoadShellDll must succeed before
 * StartGetFileFromShell can resolve the export.
 */
using Commonlib;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Slogan.Dll
{
    public class ShellLoadDll
    {
        /// <summary>
        /// Zero until LoadDll succeeds; every export lookup uses this handle.
        /// </summary>
        public nint hModule = System.IntPtr.Zero;
        private static ShellLoadDll instanceObj = null;
        private static object LockObj = new object();

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once built, the inner one stops
        /// two threads that both saw null from each creating an instance.
        /// </summary>
        public static ShellLoadDll GetInstance()
        {
            if (instanceObj == null)
            {
                lock (LockObj)
                {
                    if (instanceObj == null)
                    {
                        instanceObj = new ShellLoadDll();
                    }
                }
            }
            return instanceObj;
        }


        /// <summary>
        /// On failure the Win32 error becomes its system message, goes to the console, and false
        /// returns with hModule still zero.
        /// </summary>
        public bool LoadDll()
        {
            string dllpath = Thread.GetDomain().BaseDirectory + "PCConnectShellDll.dll";
            this.hModule = NativeMethods.LoadLibraryEx(dllpath, IntPtr.Zero, 8);
            if (this.hModule == IntPtr.Zero)
            {
                int error = Marshal.GetLastWin32Error();
                string errMsg = NativeMethods.GetSysErrMsg(error);
                System.Console.WriteLine(errMsg);
                return false;
            }
            return true;
        }
        public bool FreeDll()
        {
            if (this.hModule != IntPtr.Zero)
            {
                NativeMethods.FreeLibrary(this.hModule);
            }
            return true;
        }
        /// <summary>
        /// Called by native code with a UTF-16 string under cdecl; if native code keeps it after
        /// returning, the caller must hold the delegate so it is not collected.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl,
           CharSet = CharSet.Unicode)]
        public delegate bool FN_ADD_FILE(string fileInfo);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl,
           CharSet = CharSet.Unicode)]
        private delegate void StartGetFileFromShellDele(FN_ADD_FILE notify, bool dllorExe, string sharename, string eventname);

        /// <summary>
        /// Looks the export up by name on every call; returns false without calling anything when
        /// the lookup yields zero.
        /// </summary>
        public bool StartGetFileFromShell(FN_ADD_FILE notify, bool dllorExe, string sharename, string eventname)
        {
            IntPtr importAddress = NativeMethods.GetProcAddressWin(this.hModule, "StartGetFileFromShell");

            if (importAddress != IntPtr.Zero)
            {
                var method = (StartGetFileFromShellDele)Marshal.GetDelegateForFunctionPointer(importAddress, typeof(StartGetFileFromShellDele));
                method.Invoke(notify, dllorExe, sharename, eventname);
                return true;
            }
            return false;
        }
    }
    public static class ShellConstantMethod
    {
        public static bool LoadShellDll()
        {
            return ShellLoadDll.GetInstance().LoadDll();
        }
        public static bool StartGetFileFromShell(ShellLoadDll.FN_ADD_FILE notify, bool dllorExe, string sharename, string eventname)
        {
            return ShellLoadDll.GetInstance().StartGetFileFromShell(notify, dllorExe, sharename, eventname);
        }
        public static bool FreeShellDll()
        {
            return ShellLoadDll.GetInstance().FreeDll();
        }

        /// <summary>
        /// The kind of a message sent over the websocket; JSON is 1, as the other senders pass it.
        /// </summary>
        public enum ENUM_ST_MESSAGE_TYPE
        {
            ESMT_JSON = 1,
        }

    }



}
