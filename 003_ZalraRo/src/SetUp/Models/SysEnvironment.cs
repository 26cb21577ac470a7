using System;

namespace SetUp.Models
{
    public static class SysEnvironment
    {
        /// <summary>
        /// Sets a machine-wide environment variable (needs administrator rights); Windows tells
        /// running programs of the change.
        /// </summary>
        public static void SetSysEnvironment(string name, string value)
        {
            Environment.SetEnvironmentVariable(name, value, EnvironmentVariableTarget.Machine);
        }
    }
}
