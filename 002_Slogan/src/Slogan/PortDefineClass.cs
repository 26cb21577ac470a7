namespace Slogan
{
    /// <summary>
    /// Pairs a port number with a flag telling whether it is taken.
    /// </summary>
    public class PortDefineClass
    {
        /// <summary>
        /// 端口
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// 是否被使用了
        /// </summary>
        public bool InUsed { get; set; }
    }
}
