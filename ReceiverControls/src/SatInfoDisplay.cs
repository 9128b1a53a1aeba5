/*
 * Wraps a SatInfo as a bindable row for satellite tables and sky plots. Every property setter
 * raises PropertyChanged only when the new value differs from the stored one, so calling Update
 * with a newer SatInfo notifies just the fields that changed. UpdatePlot turns the satellite's X
 * and Y into pairs of star-sized strings for plot placement, and sets Sn1. The constructor runs
 * Update first and UpdatePlot only when plot is true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Gnss;
using DorvoTor;
using DorvoTor.Enums;
using Utilities;

namespace ReceiverControls
{
	public class SatInfoDisplay : INotifyPropertyChanged
	{

		private char _antenna;
		private SatSystem _satSys;
		private byte _num;
		private string _numDisplay;
		private string _elevDisplay;
		private string _azDisplay;
		private byte _sn1;
		private string _sn1Display;
		private string _sn2Display;
		private string _sn3Display;
		private string _sn4Display;
		private string _sn5Display;
		private string _sn6Display;
		private string _trackTDisplay;
		private byte _status;
		private string _cSlipL1Display;
		private string _cSlipL2Display;
		/// <summary>
		/// Assigning this public field directly skips the comparison and the notification done by
		/// Flags.
		/// </summary>
		public Dictionary<string, ushort> _flags;
		/// <summary>
		/// The four plot strings stay "0" until UpdatePlot runs with a non-empty AzDisplay.
		/// </summary>
		private string _plotX = "0";
		private string _plotXrev = "0";
		private string _plotY = "0";
		private string _plotYrev = "0";

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// The name passed in must match the property name exactly, or bindings to that property
		/// will not refresh.
		/// </summary>
		protected void RaisePropertyChanged(string propertyName)
		{
			if(PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		public SatInfoDisplay(SatInfo satInfo, bool plot=false)
		{
			// Update must come first because UpdatePlot checks the AzDisplay that Update has just
			// copied.
			Update(satInfo);
			if (plot) UpdatePlot(satInfo);
		}

		public char Antenna
		{
			get => _antenna;
			set
			{
				// Strings are compared by value, so assigning an equal string raises nothing.
				if (_antenna != value)
				{
					_antenna = value;
					RaisePropertyChanged("Antenna");
				}
			}
		}

		public SatSystem SatSys
		{
			get => _satSys;
			set
			{
				if (_satSys != value)
				{
					_satSys = value;
					RaisePropertyChanged("SatSys");
				}
			}
		}

		public byte Num
		{
			get => _num;
			set
			{
				if (_num != value)
				{
					_num = value;
					RaisePropertyChanged("Num");
				}
			}
		}

		public string NumDisplay
		{
			get => _numDisplay;
			set
			{
				if (_numDisplay != value)
				{
					_numDisplay = value;
					RaisePropertyChanged("NumDisplay");
				}
			}
		}

		public string ElevDisplay
		{
			get => _elevDisplay;
			set
			{
				if (_elevDisplay != value)
				{
					_elevDisplay = value;
					RaisePropertyChanged("ElevDisplay");
				}
			}
		}

		public string AzDisplay
		{
			get => _azDisplay;
			set
			{
				if (_azDisplay != value)
				{
					_azDisplay = value;
					RaisePropertyChanged("AzDisplay");
				}
			}
		}

		public string PlotX
		{
			get => _plotX;
			set
			{
				if (_plotX != value)
				{
					_plotX = value;
					RaisePropertyChanged("PlotX");
				}
			}
		}

		public string PlotXrev
		{
			get => _plotXrev;
			set
			{
				if (_plotXrev != value)
				{
					_plotXrev = value;
					RaisePropertyChanged("PlotXrev");
				}
			}
		}

		public string PlotY
		{
			get => _plotY;
			set
			{
				if (_plotY != value)
				{
					_plotY = value;
					RaisePropertyChanged("PlotY");
				}
			}
		}

		public string PlotYrev
		{
			get => _plotYrev;
			set
			{
				if (_plotYrev != value)
				{
					_plotYrev = value;
					RaisePropertyChanged("PlotYrev");
				}
			}
		}

		public byte Sn1
		{
			get => _sn1;
			set
			{
				if (_sn1 != value)
				{
					_sn1 = value;
					RaisePropertyChanged("Sn1");
				}
			}
		}

		public string Sn1Display
		{
			get => _sn1Display;
			set
			{
				if (_sn1Display != value)
				{
					_sn1Display = value;
					RaisePropertyChanged("Sn1Display");
				}
			}
		}

		public string Sn2Display
		{
			get => _sn2Display;
			set
			{
				if (_sn2Display != value)
				{
					_sn2Display = value;
					RaisePropertyChanged("Sn2Display");
				}
			}
		}

		public string Sn3Display
		{
			get => _sn3Display;
			set
			{
				if (_sn3Display != value)
				{
					_sn3Display = value;
					RaisePropertyChanged("Sn3Display");
				}
			}
		}

		public string Sn4Display
		{
			get => _sn4Display;
			set
			{
				if (_sn4Display != value)
				{
					_sn4Display = value;
					RaisePropertyChanged("Sn4Display");
				}
			}
		}

		public string Sn5Display
		{
			get => _sn5Display;
			set
			{
				if (_sn5Display != value)
				{
					_sn5Display = value;
					RaisePropertyChanged("Sn5Display");
				}
			}
		}

		public string Sn6Display
		{
			get => _sn6Display;
			set
			{
				if (_sn6Display != value)
				{
					_sn6Display = value;
					RaisePropertyChanged("Sn6Display");
				}
			}
		}

		public string TrackTDisplay
		{
			get => _trackTDisplay;
			set
			{
				if (_trackTDisplay != value)
				{
					_trackTDisplay = value;
					RaisePropertyChanged("TrackTDisplay");
				}
			}
		}

		public byte Status
		{
			get => _status;
			set
			{
				if (_status != value)
				{
					_status = value;
					RaisePropertyChanged("Status");
				}
			}
		}

		public string CSlipL1Display
		{
			get => _cSlipL1Display;
			set
			{
				if (_cSlipL1Display != value)
				{
					_cSlipL1Display = value;
					RaisePropertyChanged("CSlipL1Display");
				}
			}
		}

		public string CSlipL2Display
		{
			get => _cSlipL2Display;
			set
			{
				if (_cSlipL2Display != value)
				{
					_cSlipL2Display = value;
					RaisePropertyChanged("CSlipL2Display");
				}
			}
		}

		public Dictionary<string, ushort> Flags
		{
			get => _flags;
			set
			{
				// While no dictionary is held, any value is taken and announced, including null.
				if (_flags == null)
				{
					_flags = value;
					RaisePropertyChanged("Flags");
				}
				else
				{
					// Only keys in the new dictionary are checked. Old {A:1, B:2} against new
					// {A:1} finds no difference, so the old dictionary is kept and nothing is
					// raised. A null value at this point throws on value.Keys.
					foreach (var antenna in value.Keys)
					{
						if (!_flags.TryGetValue(antenna, out var flag) || flag != value[antenna])
						{
							// On the first differing or new key, the whole dictionary reference is
							// replaced and one notification is sent.
							_flags = value;
							RaisePropertyChanged("Flags");
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Sn1 and the plot coordinates are not touched here, so they change only through
		/// UpdatePlot.
		/// </summary>
		public void Update(SatInfo satInfo)
		{
			Antenna = satInfo.Antenna;
			SatSys = satInfo.SatSys;
			Num = satInfo.Num;
			NumDisplay = satInfo.NumDisplay;
			ElevDisplay = satInfo.ElevDisplay;
			AzDisplay = satInfo.AzDisplay;
			Sn1Display = satInfo.Sn1Display;
			Sn2Display = satInfo.Sn2Display;
			Sn3Display = satInfo.Sn3Display;
			Sn4Display = satInfo.Sn4Display;
			Sn5Display = satInfo.Sn5Display;
			Sn6Display = satInfo.Sn6Display;
			TrackTDisplay = satInfo.TrackTDisplay;
			Status = satInfo.Status;
			CSlipL1Display = satInfo.CSlipL1Display;
			CSlipL2Display = satInfo.CSlipL2Display;
			Flags = satInfo.Flags;
		}

		public void UpdatePlot(SatInfo satInfo)
		{
			// This tests the AzDisplay already stored on this object, not the one in satInfo. A
			// satellite with no azimuth text keeps its previous plot values.
			if (!string.IsNullOrEmpty(AzDisplay))
			{
				// An empty Sn1 display text forces Sn1 to 0, whatever satInfo.Sn1 holds.
				Sn1 = string.IsNullOrEmpty(satInfo.Sn1Display) ? (byte)0 : satInfo.Sn1;
				
				// The value is rounded to two places, and invariant culture keeps '.' as the
				// decimal separator in any locale. For x = 0.25, PlotX is "1.25*" and PlotXrev is
				// "0.75*". The pair always sums to 2.
				var x = Math.Round(satInfo.X, 2);                
				PlotX = (1.0 + x).ToString(CultureInfo.InvariantCulture) + "*";
				PlotXrev = (1.0 - x).ToString(CultureInfo.InvariantCulture)+"*";
				
				var y = Math.Round(satInfo.Y, 2);               
				PlotY = (1.0 + y).ToString(CultureInfo.InvariantCulture) + "*";
				PlotYrev = (1.0 - y).ToString(CultureInfo.InvariantCulture) + "*";
			}
		}
	}
}
