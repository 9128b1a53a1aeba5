/*
 * Keeps a DataTable of spoof peaks per satellite, with columns Sys, Num, then three per
 * SpoofSlotEnum value, so slot s holds columns 3s+2 to 3s+4. AddMessage applies one message for
 * one system (Usi) and one slot, in order: it clears the listed slots in that system's rows, then
 * writes the message's peaks into its slot and adds rows for new Num values. It then nulls that
 * slot for satellites missing from the message and deletes rows left with no slot values. usiSats
 * is a deferred query, so each step sees the rows as the step before left them.
 */
namespace ReceiverControls.Spoofing
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using DorvoTor.Enums;
	using DorvoTor.Messages;

	public class SpoofTable
	{
		private readonly int _slots;

		public SpoofTable()
		{
			this.GenerateTable();
			// GenerateTable runs first; both it and this count read the same enum, so row width
			// matches the columns.
			this._slots = Enum.GetValues(typeof(SpoofSlotEnum)).Length;
		}

		public DataTable Datatable { get; set; } = new DataTable();

		private void GenerateTable()
		{
			this.Datatable.Columns.Add("Sys", typeof(SatSystemSpoofEnum));
			this.Datatable.Columns.Add("Num", typeof(short));
			foreach (var slot in Enum.GetValues(typeof(SpoofSlotEnum)).OfType<SpoofSlotEnum>().ToArray())
			{
				// All three columns of a slot get the same caption, the slot's name.
				var peak1 = this.Datatable.Columns.Add(slot + "_1", typeof(int));		// MainPeak
				var peak2 = this.Datatable.Columns.Add(slot + "_2", typeof(int));		// SecondPeak
				var delta = this.Datatable.Columns.Add(slot + "_3", typeof(long));		// DeltaRange
				peak1.Caption = slot.ToString();
				peak2.Caption = slot.ToString();
				delta.Caption = slot.ToString();
			}
		}

		public void AddMessage(SpoofSjMessage message, IEnumerable<byte> slotsToremove)
		{
			// Usi is compared with the numeric value of Sys; the query is re-run by each following
			// step.
			var usiSats = this.Datatable.AsEnumerable().Where(r => (int)r.Field<SatSystemSpoofEnum>("Sys") == message.Usi);
			this.ClearMissedSlots(usiSats, slotsToremove);
			this.SynchronazeSatellites(message, usiSats);
			this.DelEmptyUsiSatellites(usiSats);
		}

		internal void ClearTable()
		{
			this.Datatable.Rows.Clear();
		}

		internal void ReplaceUsiSatellites(SpoofSjMessage message, EnumerableRowCollection<DataRow> usiSats, int slotOffset)
		{
			foreach (var peak in message.Peaks)
			{
				try
				{
					// Satellites are matched by Num within this system; an exception on one peak
					// is caught so the remaining peaks are still applied.
					var sat = usiSats.FirstOrDefault(r => r.Field<short>("Num") == peak.Num);
					if (sat != null)
					{
						sat[slotOffset] = peak.MainPeak;
						sat[slotOffset + 1] = peak.SecondPeak;
						sat[slotOffset + 2] = peak.DeltaRange;
					}
					else
					{
						this.AddSatellite(message.Usi, message.Slot, peak);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		internal void ClearUsiSatellites(SpoofSjMessage message, EnumerableRowCollection<DataRow> usiSats, int slotOffset)
		{
			// Rows are collected into an array before writing, so the query is not re-run while
			// rows change.
			var modifySats = usiSats.Where(r => !message.Peaks.Any(c => c.Num == r.Field<short>("Num"))).ToArray();
			foreach (var sat in modifySats)
			{
				sat[slotOffset] = DBNull.Value;
				sat[slotOffset + 1] = DBNull.Value;
				sat[slotOffset + 2] = DBNull.Value;
			}
		}

		internal void DelEmptyUsiSatellites(EnumerableRowCollection<DataRow> usiSats)
		{
			// A snapshot, so rows can be removed from the table while iterating.
			var rows = usiSats.ToArray();
			foreach (var row in rows)
			{
				bool emptyRow = true;
				// Sys and Num are skipped; a row is empty when every slot column is DBNull.
				for (int i = 2; i < row.ItemArray.Length; i++)
				{
					if (row[i] != DBNull.Value)
					{
						emptyRow = false;
						break;
					}
				}

				if (emptyRow)
				{
					this.Datatable.Rows.Remove(row);
				}
			}
		}

		internal void ClearMissedSlots(EnumerableRowCollection<DataRow> usiSats, IEnumerable<byte> slotsToremove)
		{
			foreach (var md in slotsToremove)
			{
				// Slot 2 clears columns 8, 9 and 10.
				int slotOffset = md * 3 + 2;
				foreach (var row in usiSats)
				{
					row[slotOffset] = DBNull.Value;
					row[slotOffset + 1] = DBNull.Value;
					row[slotOffset + 2] = DBNull.Value;
				}
			}
		}

		internal void SynchronazeSatellites(SpoofSjMessage message, EnumerableRowCollection<DataRow> usiSats)
		{
			int slotOffset = message.Slot * 3 + 2;
			this.ReplaceUsiSatellites(message, usiSats, slotOffset);
			this.ClearUsiSatellites(message, usiSats, slotOffset);
		}

		internal void AddSatellite(byte usi, byte slot, SpoofSjMessage.PeakSj peakInfo)
		{
			// Two columns plus three per slot; only the message's slot and the first two columns
			// are filled.
			var rowValues = new object[this._slots * 3 + 2];
			rowValues[0] = (SatSystemSpoofEnum)usi;
			rowValues[1] = peakInfo.Num;
			int slotOffset = slot * 3 + 2;
			rowValues[slotOffset] = peakInfo.MainPeak;
			rowValues[slotOffset + 1] = peakInfo.SecondPeak;
			rowValues[slotOffset + 2] = peakInfo.DeltaRange;
			this.Datatable.Rows.Add(rowValues);
		}

		/// <summary>
		/// Keeps only the rows of the given system, compared by its numeric value, sorted by Num;
		/// the view follows the table as messages come.
		/// </summary>
		public static DataView GetSysView(DataTable table, SatSystemSpoofEnum sys)
		{
			return new DataView(table, "Sys = " + (byte) sys, "Num", DataViewRowState.CurrentRows);
		}

		public EnumerableRowCollection<DataRow> GetSatSys(SatSystemSpoofEnum sys)
		{
			// Deferred: it is evaluated each time it is enumerated, so it reflects later changes.
			return this.Datatable.AsEnumerable().Where(r => r.Field<SatSystemSpoofEnum>("Sys") == sys);
		}
	}
}
