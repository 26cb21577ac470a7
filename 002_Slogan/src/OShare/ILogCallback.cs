namespace OShare
{
    /// <summary>
    /// A sink for the OShare log lines (LogUtils.registLogCallback).
    /// </summary>
    public interface ILogCallback
    {
        void onMessage(string message);
    }
}
