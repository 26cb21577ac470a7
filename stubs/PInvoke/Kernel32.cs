// Stand-in for the PInvoke.Kernel32 package (not served): the members that 001_App calls, on .NET's own APIs.
using System;
using System.Runtime.InteropServices;

namespace PInvoke
{
    public static class Kernel32
    {
        /// <summary>Milliseconds since the system started.</summary>
        public static ulong GetTickCount64() => (ulong)Environment.TickCount64;

        /// <summary>The error code of the last platform call made with SetLastError.</summary>
        public static int GetLastError() => Marshal.GetLastPInvokeError();
    }
}
