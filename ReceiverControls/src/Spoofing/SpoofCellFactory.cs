/*
 * Styles the cells of a spoofing statistics grid. Column 0 gets a colour per satellite system and
 * column 1 a fixed blue. Each later column belongs to a slot group of three (main peak, second
 * peak, delta range), and its border is tinted from the matching SysSlotStatistic. SysSlots must
 * be assigned before the grid renders value cells, because it is indexed by system and then by
 * slot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Windows.Controls;
using System.Windows.Media;

using DorvoTor.Enums;

using Controllers.Spoofing;

using C1.WPF.FlexGrid;

namespace ReceiverControls.Spoofing
{
	public class SpoofCellFactory : CellFactory
	{
		public List<ObservableCollection<SysSlotStatistic>> SysSlots { get; set; }

		static Brush greyBrushes = new BrushConverter().ConvertFromString("#bb000000") as SolidColorBrush;
		static Brush blueBrushes = new BrushConverter().ConvertFromString("#FF2398FF") as SolidColorBrush;
		static SolidColorBrush red = new SolidColorBrush
		{
			Color = Color.FromRgb(0xFF, 0x00, 0x00),
			Opacity = 0.5,
		};

		public override void ApplyCellStyles(C1FlexGrid grid, CellType cellType, CellRange range, Border bdr)
		{
			int row = range.Row;

			if (cellType == CellType.ColumnHeader ||
				grid.Rows.Count <= row)
			{ return; }

			var content = bdr.Child as TextBlock;
			if (content == null)
			{ return; }

			// Sys cells
			if (range.Column == 0)
			{
				content.Foreground = Converters.SpoofSatSysColorConverter.SysToColor(grid.Rows[row][0].ToString());
			}

			// Num cells
			if (range.Column == 1)
			{
				content.Foreground = blueBrushes;
				content.ToolTip = "Num";
				return;
			}

			if (range.Column <= 1)
			{ return; }

			// Values cells
			var val = grid.Rows[row][range.Column];
			if (val == null)
			{ return; }

			var sys = (SatSystemSpoofEnum)grid.Rows[row][0];
			// Columns after the first two form groups of three per slot. For column 7, (7-2)/3
			// gives slot 1 and (7-2)%3 gives 2, which is the delta range cell.
			var slot = (int)Math.Floor((decimal)(range.Column - 2) / 3);
			var stat = SysSlots[(int)sys][slot];

			switch ((range.Column - 2) % 3)
			{
				case 0:
					SetTbBackground(stat, bdr);
					bdr.ToolTip = "Main Peak";
					break;

				case 1:
					content.Foreground = (int)val >= 100 ? Brushes.Red : greyBrushes;
					SetTbBackground(stat, bdr);
					bdr.ToolTip = "Second Peak";
					break;

				case 2:
					// Reads the second-peak value one column to the left in the bound data row, so
					// a delta is greyed when its second peak is under 100.
					if ((int)((System.Data.DataRowView)grid.Rows[row].DataItem).Row.ItemArray[range.Column - 1] < 100)
					{
						content.Foreground = greyBrushes;
					}
					SetTbBackground(stat, bdr);
					bdr.ToolTip = "Delta Range";
					break;
			}
		}

		private void SetTbBackground(SysSlotStatistic stat, Border bdr)
		{
			// Jammed and spoofed together takes priority over either flag alone. With neither flag
			// set, the background is left unchanged.
			if (stat.IsJammed && stat.IsSpoofed)
			{
				bdr.Background = red;
				return;
			}

			if (stat.IsJammed)
			{
				bdr.Background = Brushes.Yellow;
				return;
			}

			if (stat.IsSpoofed)
			{
				bdr.Background = Brushes.Orange;
				return;
			}
		}
	}
}
