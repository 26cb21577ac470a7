namespace LanbetecUpdate
{
    /// <summary>
    /// The service addresses of the user's region, as the region service reports them.
    /// </summary>
    public class DomainDefine
    {
        public string region { get; set; }

        /// <summary>
        /// The base address of the region's services; the package query lives under it.
        /// </summary>
        public string regionDomain { get; set; }

        /// <summary>
        /// The page the connection QR code points at.
        /// </summary>
        public string qrCodeUrl { get; set; }
    }

    /// <summary>
    /// What the update service is told about this PC when it is asked for the newest package.
    /// </summary>
    public class QueryPackageVO
    {
        public string currentVersion { get; set; }

        public string language { get; set; }

        public string pcBrand { get; set; }

        public string pcModel { get; set; }

        public string windowsVersion { get; set; }

        public string userRegion { get; set; }
    }

    /// <summary>
    /// The newest package the update service offers.
    /// </summary>
    public class DetailData
    {
        public string version { get; set; }

        public string downloadUrl { get; set; }
    }
}
