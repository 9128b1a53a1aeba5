// Stand-in for ComponentOne C1.WPF (C1.WPF.Pdf), written from the project's calls.
using System;

namespace C1.WPF.Pdf
{
    [Flags]
    public enum PdfFontStyle
    {
        Regular = 0,
        Bold = 1
    }

    /// <summary>
    /// Where content is placed inside its target rectangle when it does not fill it.
    /// </summary>
    public enum ContentAlignment
    {
        TopCenter,
        MiddleCenter
    }

    public enum ImageQuality
    {
        High
    }
}
