// Stand-in for ComponentOne C1.WPF, written from the project's calls.
namespace C1.WPF
{
    /// <summary>
    /// The side of a control something is docked to, e.g. where C1TileView puts its minimized
    /// tiles. The names are stored as text in the settings, so they must not change.
    /// </summary>
    public enum Dock
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
