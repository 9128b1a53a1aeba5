// Stand-in for ComponentOne C1.WPF (C1.WPF.C1Chart.Extended), written from the project's calls.
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace C1.WPF.C1Chart.Extended
{
    public enum ImageFormat
    {
        Png
    }

    public static class Export
    {
        /// <summary>
        /// Renders the chart as it is laid out at the given resolution and writes the image to
        /// the stream.
        /// </summary>
        public static void SaveImage(C1Chart chart, Stream stream, ImageFormat format, double dpiX, double dpiY)
        {
            if (chart == null)
                throw new ArgumentNullException(nameof(chart));
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            int width = (int)Math.Ceiling(chart.ActualWidth * dpiX / 96);
            int height = (int)Math.Ceiling(chart.ActualHeight * dpiY / 96);
            var bitmap = new RenderTargetBitmap(Math.Max(width, 1), Math.Max(height, 1), dpiX, dpiY, PixelFormats.Pbgra32);
            bitmap.Render(chart);

            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }
    }
}
