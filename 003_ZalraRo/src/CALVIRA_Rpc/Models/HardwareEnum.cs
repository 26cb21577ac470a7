namespace CALVIRA_Rpc.Models
{
    /// <summary>
    /// Hardware classes to query; each name is the WMI class name.
    /// </summary>
    public enum HardwareEnum
    {
        Win32_NetworkAdapter
    }
}
