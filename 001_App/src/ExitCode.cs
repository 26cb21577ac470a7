/*
 * Process exit codes: zero for a normal exit, negative values for failures.
 */
namespace App
{
    enum ExitCode
    {
        MultiProcesses = -2,
        ErrorParams = -1,
        NormalExit = 0,
    };
}
