// Stand-in for ComponentOne C1.WPF (C1.WPF.Pdf), written from the project's calls.
using System.Windows;

namespace C1.WPF.Pdf
{
    /// <summary>
    /// Text layout for C1PdfDocument.DrawString: horizontal alignment of each line, vertical
    /// alignment of the block in its rectangle, and extra space between lines in points.
    /// </summary>
    public class StringFormat
    {
        public HorizontalAlignment Alignment { get; set; } = HorizontalAlignment.Left;

        public VerticalAlignment LineAlignment { get; set; } = VerticalAlignment.Top;

        public double LineSpacing { get; set; }
    }
}
