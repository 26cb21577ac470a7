/*
 * Single-method contract that lets any worker be started through RunWorker.
 */
namespace App.WorkerFlow
{
    interface BaseWorker
    {
        void RunWorker();
    }
}
