using System.IO;
using System.Windows.Media.Imaging;
using QRCoder;

namespace Slogan.View
{
    /// <summary>
    /// Draws the QR code the phone scans to connect.
    /// </summary>
    public static class QcodeCreate
    {
        private const int PixelsPerModule = 10;

        /// <summary>
        /// The QR code of text as a frozen bitmap, ready for binding.
        /// </summary>
        public static BitmapImage GetImageFromFile(string text)
        {
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.M))
            {
                byte[] png = new PngByteQRCode(data).GetGraphic(PixelsPerModule);
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(png);
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
