/*
 * FlexGrid cell factory for the spoof grid, where rows are grouped by satellite system and each
 * column after the first two belongs to a slot triple: main peak, second peak, delta range. In a
 * group row, each slot column shows a SlotSpoofStatControl bound to that system's slot statistic
 * from SysSlots. In data rows, text and background are coloured from the peak values and from the
 * jammed/spoofed flags of that statistic. Group brushes are cached per group name in _readyGroup.
 */
namespace ReceiverControls.Spoofing
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Media;
	using C1.WPF.FlexGrid;
	using Controllers.Spoofing;
	using Converters;
	using DorvoTor;
	using DorvoTor.Enums;
	using DorvoTor.Messages;

	public class SpoofGroupCellFactory : CellFactory
	{
		/// <summary>
		/// Shared by all instances; the grey is semi-transparent black used to dim weak values.
		/// </summary>
		private static Brush greyBrushes = new BrushConverter().ConvertFromString("#bb000000") as SolidColorBrush;
		private static Brush blueBrushes = new BrushConverter().ConvertFromString("#FF2398FF") as SolidColorBrush;

		/// <summary>
		/// Group name to its system brush, filled the first time a group row is styled.
		/// </summary>
		private readonly Dictionary<string, GroupProp> _readyGroup = new Dictionary<string, GroupProp>();

		/// <summary>
		/// Must be set before the grid renders; indexed first by the numeric system value, then by
		/// slot.
		/// </summary>
		public List<ObservableCollection<SysSlotStatistic>> SysSlots
		{
			get;
			set;
		}

		public override void CreateCellContent(C1.WPF.FlexGrid.C1FlexGrid grid, Border bdr, CellRange range)
		{
			var cr = grid.Rows[range.Row] as GroupRow;
			// Columns 0 and 1 of group rows, and all cells of data rows, keep the base content.
			if (cr != null && range.Column > 1)
			{
				this.BindGroupRowCell(cr, bdr, range);
			}
			else
			{
				base.CreateCellContent(grid, bdr, range);
			}
		}

		private void BindGroupRowCell(GroupRow gr, Border bdr, CellRange range)
		{
			SatSystemSpoofEnum sat;
			if (!SatSystemSpoofEnum.TryParse(gr.Group.Name.ToString(), out sat))
			{
				return;
			}

			// Three columns per slot after Sys and Num: column 7 gives (7-2)/3 = slot 1.
			int slot = (range.Column - 2) / 3;
			var signal = SysSignalUtils.GetDefaultSlotSignal(sat, slot);
			// A slot with no default signal for this system stays empty in the group row.
			if (signal == Signal.None)
			{
				return;
			}

			var rc = this.SysSlots[(int)sat].ElementAt(slot);
			if (range.Column > 1)
			{
				bdr.Child = new SlotSpoofStatControl();
				var binding = new Binding { Source = rc };
				bdr.SetBinding(FrameworkElement.DataContextProperty, binding);
				// The row is made 50 high to fit the statistic control.
				gr.Height = 50;
			}
		}

		public override void ApplyCellStyles(C1FlexGrid grid, CellType cellType, CellRange range, Border bdr)
		{
			var row = range.Row;
			if (cellType == CellType.ColumnHeader)
			{
				return;
			}

			if (grid.Rows.Count <= row)
			{
				return;
			}

			var gr = grid.Rows[row] as GroupRow;
			if (gr != null)
			{
				string name = gr.Group.Name.ToString();
				var tb = bdr.Child as TextBlock;
				if (tb != null)
				{
					// Header text becomes the enum name of the group's value instead of its raw
					// value.
					tb.Text = ((SatSystemSpoofEnum)gr.Group.Name).ToString();
				}

				// Only once a group's brush is cached do its cells get the coloured border and
				// white background; the first pass just colours the text and fills the cache.
				if (this._readyGroup.ContainsKey(name))
				{
					gr.Foreground = this._readyGroup[name].SysBrush;
					bdr.BorderThickness = new Thickness(0, 1, 1, 1);
					bdr.BorderBrush = this._readyGroup[name].SysBrush;
					bdr.Background = Brushes.White;
					return;
				}

				SatSystemSpoofEnum sys;
				if (!SatSystemSpoofEnum.TryParse(name, out sys))
				{
					return;
				}

				var sysColrB = SpoofSatSysColorConverter.SysToColor(sys.ToString());
				gr.Foreground = sysColrB;
				var sysProp = new GroupProp { Name = name, SatSystem = sys, SysBrush = sysColrB };
				this._readyGroup.Add(name, sysProp);
				return;
			}

			var tbox = bdr.Child as TextBlock;
			if (tbox == null)
			{
				return;
			}

			// Column 0 is coloured by system; a row marked with RowError "dummy" hides its system
			// text.
			if (range.Column == 0)
			{
				tbox.Foreground = SpoofSatSysColorConverter.SysToColor(grid.Rows[row][0].ToString());
				var dv = grid.Rows[row].DataItem as DataRowView;
				if (dv.Row.RowError == "dummy")
				{
					tbox.Visibility = Visibility.Collapsed;
				}

				return;
			}

			if (range.Column <= 1)
			{
				return;
			}

			var valB = grid.Rows[row][range.Column];
			if (valB == null)
			{
				return;
			}

			var sysEnum = (SatSystemSpoofEnum)grid.Rows[row][0];
			// Floor of a non-negative quotient, the same slot as integer division: column 9 gives
			// slot 2.
			var slot = (int)System.Math.Floor((decimal)(range.Column - 2) / 3);
			var stat = this.SysSlots[(int)sysEnum].ElementAt(slot);
			// Position within the triple: 0 main peak, 1 second peak, 2 delta range.
			switch ((range.Column - 2) % 3)
			{
				case 0:
					this.SetTbBackground(stat, bdr);
					break;
				case 1:
					// A second peak above 100 shows red, otherwise grey; 120 is red and 100 is
					// grey.
					tbox.Foreground = (int)valB > 100 ? Brushes.Red : greyBrushes;
					this.SetTbBackground(stat, bdr);
					break;
				case 2:
					// Reads the second peak, in the column just left of the delta, in the same slot.
					// Under 100, the delta is greyed.
					int secondPeak = (int)(grid.Rows[row].DataItem as DataRowView).Row.ItemArray[range.Column - 1];
					if (secondPeak < 100)
					{
						tbox.Foreground = greyBrushes;
					}

					this.SetTbBackground(stat, bdr);
					break;
			}
		}

		/// <summary>
		/// Priority: jammed and spoofed is red, jammed alone yellow, spoofed alone orange;
		/// otherwise the background is left as it is.
		/// </summary>
		private void SetTbBackground(SysSlotStatistic stat, Border bdr)
		{
			if (stat.IsJammed && stat.IsSpoofed)
			{
				bdr.Background = Brushes.Red;
				return;
			}

			if (stat.IsJammed)
			{
				bdr.Background = Brushes.Yellow;
				return;
			}

			if (!stat.IsSpoofed)
			{
				return;
			}

			bdr.Background = Brushes.Orange;
		}
	}
}
