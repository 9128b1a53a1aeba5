// Stand-in for ComponentOne C1.WPF (C1.WPF.FlexGrid), written from the project's calls.
namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// The part of the grid a cell belongs to.
    /// </summary>
    public enum CellType
    {
        Cell,
        ColumnHeader,
        RowHeader,
        TopLeft
    }
}
