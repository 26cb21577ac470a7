using System;

namespace Commonlib.Task
{
    public static class TaskEx
    {
        /// <summary>
        /// Runs the action on the thread pool.
        /// </summary>
        public static System.Threading.Tasks.Task Run(Action action)
        {
            return System.Threading.Tasks.Task.Run(action);
        }
    }
}
