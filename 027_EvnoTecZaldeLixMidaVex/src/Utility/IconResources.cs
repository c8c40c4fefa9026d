/*
 * Turns GDI+ icons into frozen WPF images for the wizard's views, and keeps each of the three
 * icons in a static field once it is first read, so later reads return the same object. The
 * conversion goes from icon to bitmap, then to PNG bytes in memory, then to a BitmapImage.
 */
using System.Drawing;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElmeRia.Properties;

namespace EvnoTec.ZaldeLix.MidaVex.Utility
{
    /// <summary>
    /// The wizard's icons as WPF images: the plug-in's own icons (ElmeRiaRes) and the system warning icon.
    /// </summary>
    public static class IconResources
    {
        private static ImageSource _selectObjectIcon;
        private static ImageSource _filterIcon;
        private static ImageSource _warningIcon;

        /// <summary>
        /// The ?? assignment builds the image only while the field is still null.
        /// </summary>
        public static ImageSource SelectObjectIcon => _selectObjectIcon ?? (_selectObjectIcon = IconToImageSource(ElmeRiaRes.ElmeRiaDialog_Select));

        public static ImageSource FilterIcon => _filterIcon ?? (_filterIcon = IconToImageSource(ElmeRiaRes.ElmeRiaDialog_Filter));

        public static ImageSource WarningIcon => _warningIcon ?? (_warningIcon = IconToImageSource(SystemIcons.Warning));

        private static ImageSource IconToImageSource(Icon icon)
        {
            // The bitmap is a temporary copy and is disposed once its PNG bytes are written.
            using (var bitmap = icon.ToBitmap())
                return BitmapToImageSource(bitmap);
        }

        /// <summary>A frozen WPF copy of the bitmap (through PNG, which keeps transparency).</summary>
        public static ImageSource BitmapToImageSource(Bitmap bitmap)
        {
            if (bitmap == null)
                return null;
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the image stays valid after the
                // using block disposes the stream.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                // A frozen image is read-only and can be used from threads other than the one that
                // made it.
                image.Freeze();
                return image;
            }
        }
    }
}
