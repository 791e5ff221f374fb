/*
 * Decodes image bytes into a frozen BitmapImage read from an in-memory stream.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace Obtato.Seikyu.Presentation.FormEdit.Helpers
{
    public static class ImageHelper
    {
        public static BitmapImage ToBitmapImage(this byte[] bytes)
        {
            var stream = new MemoryStream(bytes);
            BitmapImage img = new BitmapImage();
            img.BeginInit();
            img.StreamSource = stream;
            img.EndInit();
            // Freezing makes the image immutable, so it can be used across threads.
            img.Freeze();
            return img;
        }
    }
}
