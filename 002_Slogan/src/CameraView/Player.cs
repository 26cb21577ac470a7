/*
 * Declares P/Invoke entry points into a native playback library and one managed gate,
 * ffplay_change, around the native change call. The gate forwards a change only when the shared
 * LockOs flag is off and no earlier forwarded change is still running. While locked, it stores the
 * requested type in shared state instead of applying it. The SDL window handle passed to the start
 * and resize imports comes from the caller.
 */
using log4net;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace CameraView
{
    public class Player
    {
        //The attribute,[HandleProcessCorruptedStateExceptions] enables a method to catch both Corrupted State Exception (CSE) and the standard managed exception.
        [DllImport(@"ffplay.dll", EntryPoint = "ffpaly_start", CharSet = CharSet.Ansi), HandleProcessCorruptedStateExceptions]
        public static extern Int32 ffpaly_start(IntPtr sdlwindow, Int32 w,Int32 h,string rtpUrl,Int32 is265, string logPath,Int32 lowerDevice, Int32 pixelsType,Int32 isHardDeco, Int32 isPeafowlsScreen);


        //The attribute,[HandleProcessCorruptedStateExceptions] enables a method to catch both Corrupted State Exception (CSE) and the standard managed exception.
        [DllImport(@"ffplay.dll", EntryPoint = "ffplay_getDuration", CharSet = CharSet.Ansi), HandleProcessCorruptedStateExceptions]
        public static extern void ffplay_getDuration(Int32 value);


        [DllImport(@"ffplay.dll", EntryPoint = "ffplay_quit", CharSet = CharSet.Ansi)]
        public static extern Int32 ffplay_quit();

        [DllImport(@"ffplay.dll", EntryPoint = "ffplay_change", CharSet = CharSet.Ansi)]
        public static extern Int32 ffplay_change_native(Int32 neww, Int32 newh, Int32 type, Int32 flag);

        [DllImport(@"ffplay.dll", EntryPoint = "ffpaly_changesize", CharSet = CharSet.Ansi)]
        public static extern Int32 ffpaly_changesize(IntPtr sdlwindow, Int32 neww, Int32 newh);

        [DllImport(@"ffplay.dll", EntryPoint = "ffplay_changePixels", CharSet = CharSet.Ansi), HandleProcessCorruptedStateExceptions]
        public static extern Int32 ffplay_changePixels(Int32 type,byte rotation);

        [DllImport(@"Player.dll", EntryPoint = "SdlOpen")]
        public static extern Int32 SdlOpen(IntPtr handler, Int32 width, Int32 height);

        protected static ILog log = LogManager.GetLogger(typeof(Player));

        /// <summary>
        /// Set only for the length of the native call, so a call arriving meanwhile is skipped
        /// rather than queued.
        /// </summary>
        static bool IsChanging = false;
        public static Int32 ffplay_change(Int32 neww, Int32 newh, Int32 type, Int32 flag)
        {
           // When unlocked, CurrentChangeType is overwritten with -1 before anything else, so a
           // type remembered during a locked period is cleared here.
           if(Slogan.ConstDefine.LockOs==false)
            {
                Slogan.ConstDefine.CurrentChangeType = -1;
                // If a second call arrives while the first is still inside ffplay_change_native,
                // IsChanging is true, so it only writes the skip line and returns 1.
                if (IsChanging == false){
                    IsChanging = true;
                    log.Debug("start ffplay_change");
                    ffplay_change_native(neww, newh, type, flag);
                    log.Debug("end ffplay_change");
                    // The flag is cleared only when the native call returns normally; if that call
                    // throws, the flag stays true and every later unlocked call takes the skip
                    // branch.
                    IsChanging = false;
                }
                else
                {
                    Console.WriteLine("tw=========skip");
                }
                
            }
            else
            {
                //locked, remember the requested change
                Slogan.ConstDefine.CurrentChangeType = type;
                // While locked, nothing reaches the native side; only the requested type is kept.
                return 1;
            }
            
            

            // Every path returns 1, so the result says neither whether the change was applied or
            // skipped nor what the native call returned.
            return 1;
        }
    }
}
