// Stand-in for ComponentOne C1.WPF (C1.WPF.Pdf), written from the project's calls. The PDF is
// written by PDFsharp; coordinates are in points (1/72 inch) from the page's top left corner.
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace C1.WPF.Pdf
{
    /// <summary>
    /// A PDF document that starts with one page. Drawing goes to CurrentPage.
    /// </summary>
    public class C1PdfDocument
    {
        private PdfDocument _document;

        private int _currentPage;

        private bool _landscape;

        public C1PdfDocument()
        {
            Clear();
        }

        /// <summary>
        /// Applies to the pages made so far and to those added later.
        /// </summary>
        public bool Landscape
        {
            get { return _landscape; }
            set
            {
                _landscape = value;
                foreach (PdfPage page in _document.Pages)
                {
                    SetOrientation(page);
                }
            }
        }

        public PdfPages Pages => _document.Pages;

        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (value < 0 || value >= _document.Pages.Count)
                    throw new ArgumentOutOfRangeException(nameof(value));
                _currentPage = value;
            }
        }

        /// <summary>
        /// The whole current page.
        /// </summary>
        public Rect PageRectangle
        {
            get
            {
                PdfPage page = _document.Pages[_currentPage];
                return new Rect(0, 0, page.Width.Point, page.Height.Point);
            }
        }

        /// <summary>
        /// Kept for the caller; images are embedded as they are drawn.
        /// </summary>
        public bool SaveAllImagesAsJpeg { get; set; }

        public ImageQuality ImageQuality { get; set; }

        /// <summary>
        /// Adds a page at the end and makes it the current page.
        /// </summary>
        public void NewPage()
        {
            SetOrientation(_document.AddPage());
            _currentPage = _document.Pages.Count - 1;
        }

        /// <summary>
        /// Draws the bitmap into rc; its own size is its pixel size at its resolution.
        /// </summary>
        public void DrawImage(BitmapSource image, Rect rc, ContentAlignment align, Stretch stretch)
        {
            if (image == null)
                throw new ArgumentNullException(nameof(image));

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            var stream = new MemoryStream();
            encoder.Save(stream);
            stream.Position = 0;

            var size = new Size(image.PixelWidth * 72.0 / image.DpiX, image.PixelHeight * 72.0 / image.DpiY);
            Rect target = Place(size, rc, align, stretch);

            XImage xImage = XImage.FromStream(stream);
            using (XGraphics gfx = XGraphics.FromPdfPage(_document.Pages[_currentPage], XGraphicsPdfPageOptions.Append))
            {
                gfx.DrawImage(xImage, target.X, target.Y, target.Width, target.Height);
            }
        }

        /// <summary>
        /// Draws the element as it is laid out on screen, as a picture at twice screen resolution;
        /// an element that is not laid out draws nothing.
        /// </summary>
        public void DrawElement(FrameworkElement element, Rect rc, ContentAlignment align, Stretch stretch)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            if (element.ActualWidth < 1 || element.ActualHeight < 1)
                return;

            const double dpi = 192;
            var bitmap = new RenderTargetBitmap(
                (int)Math.Ceiling(element.ActualWidth * dpi / 96), (int)Math.Ceiling(element.ActualHeight * dpi / 96),
                dpi, dpi, PixelFormats.Pbgra32);
            bitmap.Render(element);
            DrawImage(bitmap, rc, align, stretch);
        }

        /// <summary>
        /// Draws text into rc line by line; lines are split at line breaks and not wrapped.
        /// </summary>
        public void DrawString(string text, Font font, Color color, Rect rc, StringFormat format)
        {
            if (font == null)
                throw new ArgumentNullException(nameof(font));
            if (format == null)
                format = new StringFormat();

            XFont xFont = CreateFont(font);
            var brush = new XSolidBrush(XColor.FromArgb(color.A, color.R, color.G, color.B));
            string[] lines = (text ?? string.Empty).Replace("\r\n", "\n").Split('\n');

            double lineHeight = xFont.GetHeight();
            double total = lines.Length * lineHeight + (lines.Length - 1) * format.LineSpacing;
            double y = rc.Y;
            if (format.LineAlignment == VerticalAlignment.Center)
                y += (rc.Height - total) / 2;
            else if (format.LineAlignment == VerticalAlignment.Bottom)
                y = rc.Bottom - total;

            var xFormat = new XStringFormat
            {
                Alignment = format.Alignment == HorizontalAlignment.Center ? XStringAlignment.Center
                    : format.Alignment == HorizontalAlignment.Right ? XStringAlignment.Far : XStringAlignment.Near,
                LineAlignment = XLineAlignment.Near
            };

            using (XGraphics gfx = XGraphics.FromPdfPage(_document.Pages[_currentPage], XGraphicsPdfPageOptions.Append))
            {
                foreach (string line in lines)
                {
                    gfx.DrawString(line, xFont, brush, new XRect(rc.X, y, rc.Width, lineHeight), xFormat);
                    y += lineHeight + format.LineSpacing;
                }
            }
        }

        public void Save(string path)
        {
            _document.Save(path);
        }

        /// <summary>
        /// Drops all content and starts again with one empty page.
        /// </summary>
        public void Clear()
        {
            _document?.Dispose();
            _document = new PdfDocument();
            NewPage();
        }

        private void SetOrientation(PdfPage page)
        {
            page.Orientation = _landscape ? PageOrientation.Landscape : PageOrientation.Portrait;
        }

        /// <summary>
        /// "Helvetica" and other names that the machine has no font file for fall back to Arial.
        /// </summary>
        private static XFont CreateFont(Font font)
        {
            XFontStyleEx style = (font.Style & PdfFontStyle.Bold) != 0 ? XFontStyleEx.Bold : XFontStyleEx.Regular;
            try
            {
                return new XFont(font.Name, font.Size, style);
            }
            catch (Exception)
            {
                return new XFont("Arial", font.Size, style);
            }
        }

        /// <summary>
        /// Fits content of the given size into rc: Fill takes rc, Uniform scales keeping the
        /// aspect, None keeps the size; what does not fill rc is centred across and placed at the
        /// top or middle as align says.
        /// </summary>
        private static Rect Place(Size size, Rect rc, ContentAlignment align, Stretch stretch)
        {
            if (stretch == Stretch.Fill || size.Width <= 0 || size.Height <= 0)
                return rc;

            if (stretch == Stretch.Uniform || stretch == Stretch.UniformToFill)
            {
                double sx = rc.Width / size.Width;
                double sy = rc.Height / size.Height;
                double k = stretch == Stretch.Uniform ? Math.Min(sx, sy) : Math.Max(sx, sy);
                size = new Size(size.Width * k, size.Height * k);
            }

            double x = rc.X + (rc.Width - size.Width) / 2;
            double y = align == ContentAlignment.TopCenter ? rc.Y : rc.Y + (rc.Height - size.Height) / 2;
            return new Rect(x, y, size.Width, size.Height);
        }
    }
}
