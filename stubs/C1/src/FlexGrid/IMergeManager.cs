// Stand-in for ComponentOne C1.WPF (C1.WPF.FlexGrid), written from the project's calls.
namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// Decides which neighbouring cells are drawn as one: given a single cell, returns the range
    /// it is merged into (the grid merges along a row only).
    /// </summary>
    public interface IMergeManager
    {
        CellRange GetMergedRange(C1FlexGrid grid, CellType cellType, CellRange range);
    }
}
