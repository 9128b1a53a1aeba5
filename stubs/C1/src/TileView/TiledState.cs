// Stand-in for ComponentOne C1.WPF (C1.WPF.TileView), written from the project's calls.
namespace C1.WPF.TileView
{
    /// <summary>
    /// How a tile is shown: side by side with the others, filling the view, or in the strip
    /// beside the maximized one.
    /// </summary>
    public enum TiledState
    {
        Tiled,
        Maximized,
        Minimized
    }
}
