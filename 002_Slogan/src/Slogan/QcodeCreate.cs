using QRCoder;
using System.IO;
using System.Windows.Media.Imaging;

namespace Slogan
{
    /// <summary>
    /// The QR code the phone scans to connect.
    /// </summary>
    public static class QcodeCreate
    {
        /// <summary>
        /// The QR code of the text (error correction level M), as an image to show.
        /// </summary>
        public static BitmapImage GetImageFromFile(string text)
        {
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.M))
            {
                byte[] png = new PngByteQRCode(data).GetGraphic(10);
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
