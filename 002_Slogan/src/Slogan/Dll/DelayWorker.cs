using System;
using System.Threading.Tasks;

namespace Slogan.Dll
{
    /// <summary>
    /// Runs an action once after a delay, on the thread pool.
    /// </summary>
    public static class DelayWorker
    {
        public static void DelayInvoke(int milliseconds, Action action)
        {
            Task.Delay(milliseconds).ContinueWith(t => action());
        }
    }
}
