// Stand-in for ComponentOne C1.WPF (C1.WPF.Pdf), written from the project's calls.
namespace C1.WPF.Pdf
{
    /// <summary>
    /// A font for C1PdfDocument.DrawString; Size is in points.
    /// </summary>
    public class Font
    {
        public Font(string name, double size, PdfFontStyle style)
        {
            Name = name;
            Size = size;
            Style = style;
        }

        public string Name { get; }

        public double Size { get; }

        public PdfFontStyle Style { get; }
    }
}
