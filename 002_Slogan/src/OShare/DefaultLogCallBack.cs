/*
 * Log sink whose onMessage ignores every message; LogUtils' default callback.
 */
namespace OShare
{
    internal class DefaultLogCallBack : ILogCallback
    {
        public void onMessage(string message)
        {
        }
    }
}
