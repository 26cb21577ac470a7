using System;

namespace SetUp.Models
{
    /// <summary>
    /// The client's part of the setup checks (the installer's part is linked from 003).
    /// </summary>
    public partial class SetupVerCheckHelper
    {
        /// <summary>
        /// True when Windows is at least 10.0.18362 (version 1903), the oldest build the
        /// connection to the phone runs on.
        /// </summary>
        public static bool CheckOsOk()
        {
            return Environment.OSVersion.Version >= new Version(10, 0, 18362);
        }
    }
}
