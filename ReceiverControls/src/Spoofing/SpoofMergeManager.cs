/*
 * Widens cell ranges sideways for the spoof grid. In the column header, it walks right, then left,
 * while adjacent header texts are equal, so columns sharing a caption merge into one cell. In
 * group rows, columns 0 and 1 compare equal and merge with each other. Every later column compares
 * by its slot index (c-2)/3, so each slot's three columns merge into one. Data rows are returned
 * unchanged.
 */
namespace ReceiverControls.Spoofing
{
	using System;
	using System.Windows;
	using C1.WPF.FlexGrid;
	using Converters;
	using DorvoTor.Enums;

	public class SpoofMergeManager : IMergeManager
	{
		public CellRange GetMergedRange(C1FlexGrid grid, CellType cellType, CellRange rg)
		{
			if (cellType == CellType.ColumnHeader)
			{
				for (int col = rg.Column; col < grid.ColumnHeaders.Columns.Count - 1; col++)
				{
					string h1 = this.GetColumnHeaderDataDisplay(grid, rg.Row, col);
					string h2 = this.GetColumnHeaderDataDisplay(grid, rg.Row, col + 1);
					if (h1 != h2)
					{
						break;
					}

					rg.Column2 = col + 1;
					// Sets the whole header's alignment to centre, not just this range's.
					grid.ColumnHeaders.HorizontalAlignment = HorizontalAlignment.Center;
				}

				for (int col = rg.Column; col > 0; col--)
				{
					string h1 = this.GetColumnHeaderDataDisplay(grid, rg.Row, col);
					string h2 = this.GetColumnHeaderDataDisplay(grid, rg.Row, col - 1);
					if (h1 != h2)
					{
						break;
					}

					rg.Column = col - 1;
					grid.ColumnHeaders.HorizontalAlignment = HorizontalAlignment.Center;
				}
			}
			else if (grid.Rows.Count > rg.Row && grid.Rows[rg.Row] is GroupRow)
			{
				for (int col = rg.Column; col < grid.Columns.Count - 1; col++)
				{
					string h1 = this.GetDataDisplay(grid, rg.Row, col);
					string h2 = this.GetDataDisplay(grid, rg.Row, col + 1);
					if (h1 != h2)
					{
						break;
					}

					rg.Column2 = col + 1;
				}

				for (int col = rg.Column; col > 0; col--)
				{
					string h1 = this.GetDataDisplay(grid, rg.Row, col);
					string h2 = this.GetDataDisplay(grid, rg.Row, col - 1);
					if (h1 != h2)
					{
						break;
					}

					rg.Column = col - 1;
				}
			}

			return rg;
		}

		private string GetDataDisplay(C1FlexGrid grid, int r, int c)
		{
			if (c < 2)
			{
				return string.Empty;
			}

			// Column 5 gives "1", so columns 5 to 7 merge as slot 1.
			return ((c - 2)/3).ToString();
		}

		private string GetColumnHeaderDataDisplay(C1FlexGrid grid, int r, int c)
		{
			// An empty header cell is filled from the column's Header as a side effect of the
			// comparison.
			if (grid.ColumnHeaders[r, c] == null)
			{
				grid.ColumnHeaders[r, c] = grid.Columns[c].Header;
			}

			if (grid.ColumnHeaders[r, c] == null)
			{
				// A header with no text gets a fresh Guid, which never matches a neighbour, so it
				// never merges.
				return Guid.NewGuid().ToString();
			}

			return grid.ColumnHeaders[r, c].ToString();
		}
	}
}
