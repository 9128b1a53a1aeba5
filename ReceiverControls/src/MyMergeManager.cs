/*
 * Decides which cells of a C1FlexGrid merge: neighbouring column-header cells with equal text, and
 * group-row cells with equal text. From the requested cell it widens the range rightward, then
 * leftward, stopping at the first difference.
 */
using C1.WPF.FlexGrid;
using System;
using System.Windows;

namespace ReceiverControls
{
    public class MyMergeManager : IMergeManager
    {
        public CellRange GetMergedRange(
            C1FlexGrid grid,
            CellType cellType,
            CellRange rg)
        {
            if (cellType == CellType.ColumnHeader)
            {
                // Column2 grows one step per matching neighbour, so a run of three equal headers
                // starting at rg.Column ends two columns to the right.
                for (int i = rg.Column; i < grid.ColumnHeaders.Columns.Count - 1; i++)
                    if (GetColumnHeaderDataDisplay(grid, rg.Row, i) !=
                        GetColumnHeaderDataDisplay(grid, rg.Row, i + 1))
                        break;
                    else
                    { 
                        rg.Column2 = i + 1;
                        // Any merge centres the whole header area, not only the merged cells.
                        grid.ColumnHeaders.HorizontalAlignment = HorizontalAlignment.Center;
                    }
                for (int i = rg.Column; i > 0; i--)
                    if (GetColumnHeaderDataDisplay(grid, rg.Row, i) !=
                        GetColumnHeaderDataDisplay(grid, rg.Row, i - 1))
                        break;
                    else
                    {
                        rg.Column = i - 1;
                        grid.ColumnHeaders.HorizontalAlignment = HorizontalAlignment.Center;
                    }
            }
            else if (grid.Rows.Count > rg.Row && grid.Rows[rg.Row] is GroupRow)
            {
                // Only group rows merge in the data area, and the row check keeps indexing inside
                // grid.Rows.
                for (int i = rg.Column; i < grid.Columns.Count - 1; i++)
                {
                    if (GetDataDisplay(grid, rg.Row, i) !=
                        GetDataDisplay(grid, rg.Row, i + 1))
                        break;

                    rg.Column2 = i + 1;
                }

                for (int i = rg.Column; i > 0; i--)
                {
                    if (GetDataDisplay(grid, rg.Row, i) !=
                        GetDataDisplay(grid, rg.Row, i - 1))
                        break;

                    rg.Column = i - 1;
                }
            }

            return rg;
        }

        string GetDataDisplay(C1FlexGrid grid, int r, int c)
        {
            // Columns 0 to 4 all read as empty, so on a group row those five always merge
            // together.
            if (c < 5)
            {
                return String.Empty;
            }

            if (grid[r, c] == null)
            {
                // A fresh GUID makes a null cell unequal to every neighbour, so it stays unmerged.
                return Guid.NewGuid().ToString();
            }

            return grid[r, c].ToString();
        }

        string GetColumnHeaderDataDisplay(C1FlexGrid grid, int r, int c)
        {
            if (grid.ColumnHeaders[r, c] == null)
            {
                // Empty header cells are filled from the column's Header, writing into the grid as
                // a side effect.
                grid.ColumnHeaders[r, c] = grid.Columns[c].Header;
            }

            if (grid.ColumnHeaders[r, c] == null)
            {
                return Guid.NewGuid().ToString();
            }

            return grid.ColumnHeaders[r, c].ToString();
        }
    }
}
