/*
 * Static helpers for dialog visuals: styles and images are looked up by key in
 * ComponentManager.Resources, images are applied to WPF Image controls with a fixed layout, and a
 * System.Drawing icon is converted to a WPF bitmap through a PNG stream. Task dialog icon kinds
 * map to 16 or 32 pixel resource keys, and window icons are set from the image's URI, decoded as
 * icon data, or else from its stream. Fixed spacing, margin and size values and two system brushes
 * complete the layout constants.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace EvnoTec.Windows
{
    /// <summary>
    /// The private constructor prevents instances; every member is static.
    /// </summary>
    internal sealed class VisualStyle
    {
        #region Constructor

        private VisualStyle()
        {
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// The resource entry must be a Style or null, or the cast throws.
        /// </summary>
        public static Style GetStyle(string sKey)
        {
            return (Style)ComponentManager.Resources[sKey];
        }
        #endregion

        #region Private Static Methods

        /// <summary>
        /// Icon kinds with no image, such as None, leave the Image control unchanged.
        /// </summary>
        public static void SetImage(System.Windows.Controls.Image img, TaskDialogIcon nIcon, bool bBigIcon)
        {
            BitmapImage bmp = GetImage(nIcon, bBigIcon);
            if (bmp != null)
            {
                SetImage(img, bmp);
            }
        }

        public static void SetImage(System.Windows.Controls.Image img, string sKey)
        {
            BitmapImage bmp = GetImage(sKey);
            if (bmp != null)
            {
                SetImage(img, bmp);
            }
        }

        public static void SetImage(System.Windows.Controls.Image img, System.Drawing.Icon icon)
        {
            // The PNG is written to memory and the stream is rewound, because Save leaves the
            // position at the end and the bitmap must decode from the first byte.
            Bitmap bmp = icon.ToBitmap();
            MemoryStream ms = new MemoryStream();
            bmp.Save(ms, ImageFormat.Png);

            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            ms.Seek(0, SeekOrigin.Begin);
            bitmapImage.StreamSource = ms;
            bitmapImage.EndInit();

            SetImage(img, bitmapImage);
        }

        public static void SetImage(System.Windows.Controls.Image img, ImageSource bmp)
        {
            // Stretch None keeps the image at its native size; the right margin of
            // ContentHorizontalSpacing (10) separates it from the content beside it.
            img.Source = bmp;
            img.Stretch = Stretch.None;
            img.HorizontalAlignment = HorizontalAlignment.Center;
            img.VerticalAlignment = VerticalAlignment.Top;
            img.Margin = new Thickness(0, 0, ContentHorizontalSpacing, 0);
        }

        public static System.Windows.Media.Brush FooterAreaBackground
        {
            get { return System.Windows.SystemColors.ControlBrush; }
        }

        public static System.Windows.Media.Brush DividerLineColor
        {
            get { return System.Windows.SystemColors.ControlDarkDarkBrush; }
        }

        #endregion

        #region Public Static Properties

        public static void SetWindowIcon(Window window, BitmapImage source)
        {
            // use "IconBitmapDecoder" class to decode Icon with multiple frames
            if (null == source)
            {
                // A null source leaves the window icon unchanged.
                return;
            }

            Uri uriSource = null;
            // A relative UriSource is resolved against BaseUri so the decoder gets an absolute
            // URI; an absolute one is used as is.
            if (source.BaseUri != null && source.UriSource != null)
            {
                uriSource = source.UriSource.IsAbsoluteUri ? source.UriSource : new Uri(source.BaseUri, source.UriSource);
            }
            else if (source.UriSource != null)
            {
                uriSource = source.UriSource;
            }

            if (null != uriSource)
            {
                // IconBitmapDecoder reads icon file data, so the URI must point to an icon; its
                // first frame becomes the window icon.
                IconBitmapDecoder icon = new IconBitmapDecoder(uriSource, BitmapCreateOptions.None, BitmapCacheOption.Default);
                if (icon != null)
                {
                    window.Icon = icon.Frames[0];
                }
            }
            else if (source.StreamSource != null)
            {
                // The stream is rewound, because an earlier decode may have left it at the end.
                if (source.StreamSource.Position != 0)
                {
                    source.StreamSource.Position = 0;
                }

                window.Icon = BitmapFrame.Create(source.StreamSource);
            }
        }

        public static void SetWindowIcon(Window window, TaskDialogIcon nIcon)
        {
            // Window icons always use the 16 pixel variant.
            BitmapImage bmp = GetImage(nIcon, false);
            SetWindowIcon(window, bmp);
        }

        private static BitmapImage GetImage(TaskDialogIcon nIcon, bool bBigIcon)
        {
            // get image key according to icon
            string sKey = null;
            // None and any kind not listed keep a null key, so no image is returned.
            switch (nIcon)
            {
                case TaskDialogIcon.None:
                    sKey = null;
                    break;
                case TaskDialogIcon.Warning:
                    sKey = (bBigIcon) ? "WarningImage32" : "WarningImage16";
                    break;
                case TaskDialogIcon.Error:
                    sKey = (bBigIcon) ? "ErrorImage32" : "ErrorImage16";
                    break;
                case TaskDialogIcon.Information:
                    sKey = (bBigIcon) ? "InformationImage32" : "InformationImage16";
                    break;
                case TaskDialogIcon.Shield:
                    sKey = (bBigIcon) ? "ShieldImage32" : "ShieldImage16";
                    break;
            }

            if (null == sKey)
            {
                return null;
            }

            return GetImage(sKey);
        }

        private static BitmapImage GetImage(string sKey)
        {
            return (BitmapImage)ComponentManager.Resources[sKey];
        }

        /// <summary>
        /// Fixed layout values in device-independent pixels, read by dialog layout code such as the
        /// image margin above.
        /// </summary>
        public static double ContentVerticalSpacing { get; } = 20;

        public static double ContentHorizontalSpacing { get; } = 10;

        public static double ProgressBarHeight { get; } = 18;

        public static double ProgressBarVerticalSpacing { get; } = 10;

        public static double RadioButtonVerticalSpacing { get; } = 10;

        public static double RadioButtonLeftMargin { get; } = 12;

        public static double ContentAreaMargin { get; } = 10;

        public static double ButtonAreaMargin { get; } = 10;

        public static double FooterAreaMargin { get; } = 10;

        public static double ExpandedAreaMargin { get; } = 10;

        public static double ButtonAreaVerticalSpacing { get; } = 5;

        public static double ButtonAreaHorizontalSpacing { get; } = 5;

        public static double ButtonWidth { get; } = 70;

        public static double ButtonMargin { get; } = 5;

        #endregion
    }
}
