// Stand-in for ComponentOne C1.WPF (C1.WPF.C1Chart), written from the project's calls.
namespace C1.WPF.C1Chart
{
    public enum ChartType
    {
        Line,
        Symbols,
        Polar
    }

    public enum SeriesDisplay
    {
        SkipNaN
    }

    public enum AxisType
    {
        X,
        Y
    }

    /// <summary>
    /// The side of the plot an axis stands on.
    /// </summary>
    public enum AxisPosition
    {
        Left,
        Right,
        Top,
        Bottom
    }

    public enum ChartPanelAction
    {
        MouseMove
    }
}
