/*
 * Hosts one grid per satellite system and keeps a table of spoofing statistics per system and per
 * slot in step with incoming spoof messages. The constructor builds that table and hands the same
 * list to the cell factory and to the items control. Replacing an entry therefore both refreshes
 * the bound view and changes how grid cells are tinted. Messages are handled on the dispatcher
 * thread: the reporting slot's entry is replaced, slots named for removal are reset, and the
 * message is passed to the data table behind the grids. Each grid is formatted once after its rows
 * load.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Data;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using AuxControls;
using Controllers;
using C1.WPF.FlexGrid;
using Controllers.Spoofing;
using DorvoTor.Enums;
using DorvoTor.Messages;

namespace ReceiverControls.Spoofing
{
	public partial class SpoofTableControl : UserControl, IGnssMessageProcessor
	{
		/// <summary>
		/// Indexed as [system][slot]. Entries are built in enum order, so indexing by enum value
		/// holds only while both enums run from zero without gaps.
		/// </summary>
		public List<ObservableCollection<SysSlotStatistic>> SysSlots { get; } = 
			new List<ObservableCollection<SysSlotStatistic>>();
		public SpoofTable SpoofDatatable { get; } = new SpoofTable();

		SpoofCellFactory _cellFactory = new SpoofCellFactory();

		public SpoofTableControl()
		{
			InitializeComponent();
		    GenerateSlots();

			_cellFactory.SysSlots = SysSlots;
			items.ItemsSource = SysSlots;
		}

		public void ExpandAll(bool expand)
		{
			// Stops at the first item whose expander cannot be found, leaving any later items
			// unchanged.
			for (int i = 0; i < items.Items.Count; i++)
			{
				var expander = UiHelper.FindElementInItemsControlItemAtIndex(items, i, "expander") as C1.WPF.Extended.C1Expander;
				if (expander == null)
				{ return; }
				expander.IsExpanded = expand;
			}
		}

		public void Clear()
		{
			SpoofDatatable.ClearTable();
			ClearSlots();
		}

		public void ProcessMessage(DorvoTor.Messages.TelnerenMessage message, IEnumerable<byte> slotsToremove)
		{
			var sm = message as SpoofSjMessage;
			if (sm == null)
			{ return; }

			// Calls from other threads are marshalled with a blocking Invoke, so the caller waits
			// until the slot table and the data table are updated.
			if (Thread.CurrentThread == Dispatcher.Thread) 
			{ ProcessMessageSync(sm, slotsToremove); }
			else
			{ Dispatcher.Invoke(() => { ProcessMessageSync(sm, slotsToremove); }); }
		}

		private void ProcessMessageSync(SpoofSjMessage sm, IEnumerable<byte> slotsToremove)
		{
			SysSlots[sm.Usi][sm.Slot] = GetSlotStatistic(sm);

			ClearMissedSysSlots(sm.Usi, slotsToremove);

			AddMessage(sm, slotsToremove);
		}

		static SysSlotStatistic GetSlotStatistic(SpoofSjMessage sJ)
		{
			return new SysSlotStatistic
			{
				Usi = sJ.Usi,
				Slot = sJ.Slot,
				Spoofed = sJ.Spoofed,
				NoiseMean = sJ.NoiseMean,
				NoiseDeviation = sJ.NoiseDeviation,
				IsValid = true,
				Count = (int)sJ.Num
			};
		}

		private void ClearMissedSysSlots(byte usi, IEnumerable<byte> slotsToremove)
		{
			// ToList takes a snapshot because ClearSlot replaces items in this same collection,
			// and replacing items while enumerating the live collection would break the
			// enumeration.
			foreach (var s in SysSlots[usi].Where(s => slotsToremove.Contains(s.Slot)).ToList())
			{
				ClearSlot(usi, s.Slot);
			}
		}

		private void AddMessage(SpoofSjMessage message, IEnumerable<byte> slotsToremove)
		{
			SpoofDatatable.AddMessage(message, slotsToremove);
		}

		private void GenerateSlots()
		{
		    foreach (var sys in Enum.GetValues(typeof(SatSystemSpoofEnum)))
		    {
		        var obs = new ObservableCollection<SysSlotStatistic>();
		        foreach (var slot in Enum.GetValues(typeof (SpoofSlotEnum)))
		        {
		            obs.Add(new SysSlotStatistic
		            {
		                Usi = (byte) sys,
		                Slot = (byte) slot
		            });
		        }
		        SysSlots.Add(obs);
		    }
		}

		private void ClearSlots()
		{
		    foreach (var sys in Enum.GetValues(typeof(SatSystemSpoofEnum)))
		        foreach (var slot in Enum.GetValues(typeof(SpoofSlotEnum)))
		        {
		            ClearSlot((byte)sys, (byte)slot);
		        }
		}

		private void ClearSlot(byte usi, byte slot)
		{
			// Replaces the whole entry instead of resetting its fields, so the
			// ObservableCollection raises a replace notification. The new statistic carries only
			// its system and slot.
			SysSlots[usi][slot] = new SysSlotStatistic
			{
				Usi = usi,
				Slot = slot
			};
		}

		private void FormatGrid(C1FlexGrid fxGrid)
		{
			// Tag marks a grid as already formatted. SpoofGrid_LoadedRows clears it when the grid
			// has no rows, so the next load formats the grid again.
			if (fxGrid.Tag != null) { return; }

			fxGrid.CellFactory = _cellFactory;

			// Num colomn widths and conv.
			fxGrid.Columns[0].ValueConverter = new SysColumnConverter();
			fxGrid.Columns[0].Width = new System.Windows.GridLength(110);
			fxGrid.Columns[1].Width = new System.Windows.GridLength(75);

			foreach (var column in fxGrid.Columns)
			{
				// headers
				column.Header = SpoofDatatable.Datatable.Columns[column.Index].Caption;

				// column width
				if (column.Index > 1)
				{
					column.Format = "G";
					column.Width = new System.Windows.GridLength(50);

					// The third column of each slot group, the delta range, gets a wider width of
					// 70.
					if ((column.Index-2)%3 == 2)
					{
						column.Width = new System.Windows.GridLength(70);
					}
				}
			}

			fxGrid.Tag = "Ok";
		}

		private void SpoofGrid_LoadedRows(object sender, EventArgs e)
		{
			var grid = sender as C1FlexGrid;
			if (grid == null) { return; }
			if (grid.Rows.Count == 0)
			{
				grid.Tag = null;
				return; 
			}

			FormatGrid(grid);
		}
	}

	public class SpoofTableFilterConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, 
			System.Globalization.CultureInfo culture)
		{
			// With fewer than two values, a first value that is not a DataTable, or a second value
			// that is not a satellite system, the first value passes through unfiltered.
			if (values == null || values.Length < 2) { return values[0]; }

			var dt = values[0] as System.Data.DataTable;
			if (dt == null) { return values[0]; }

			var num = values[1];
			if (!(num is DorvoTor.Enums.SatSystemSpoofEnum)) { return values[0]; }

			return SpoofTable.GetSysView(dt, (SatSystemSpoofEnum) num);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, 
			System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	class GroupProp
    {
        public string Name { get; set; }
        public SatSystemSpoofEnum SatSystem { get; set; }
        public System.Windows.Media.Brush SysBrush { get; set; }

        public Dictionary<int, string> ColHeaders = new Dictionary<int, string>();
	}
}
