/*
 * Presents a geodetic position as one composite control built from ten sub-controls: datum system,
 * then hemisphere, degrees, minutes and seconds for latitude and again for longitude, then
 * altitude. The composite's Value joins the parts into one braced string with degree, minute and
 * second markers and splits such a string back into them. The outer user control turns the parts
 * into a Geodetic object in decimal degrees. A sub-control reporting IsChanged marks the composite
 * changed, clearing the composite clears them all, and the save command passes a rewritten name
 * alongside the original.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using Utilities;

namespace ParametersBuilder
{
    public partial class PositionControl : UserControl
    {
        private readonly GeodeticBaseControl _geodeticBaseControl;
        public PositionControl(object toolTip, string name)
        {
            InitializeComponent();
            _geodeticBaseControl = new GeodeticBaseControl(toolTip) { Name = name };
            DataContext = _geodeticBaseControl;
        }

        public void SetDatums(List<string> datums)
        {
            _geodeticBaseControl.Sys.AvailableValues = datums;
        }

        public Geodetic Geodetic
        {
            get
            {
                // Minutes and seconds fold into decimal degrees as deg + (min + sec/60)/60. For
                // example, 55, 30, 36 gives 30 + 0.6 = 30.6 and then 55 + 0.51 = 55.51. Degrees
                // and minutes must be whole numbers, because int.Parse throws on empty text or a
                // fraction, and it uses the current culture, unlike the invariant seconds.
                double temp = (int.Parse(_geodeticBaseControl.LatMin.Value)) + double.Parse(_geodeticBaseControl.LatSec.Value, CultureInfo.InvariantCulture) / 60;
                double latitude = int.Parse(_geodeticBaseControl.LatDeg.Value) + temp / 60;
                // Hemisphere letters set the sign: "S" makes the latitude negative and, below, "W"
                // makes the longitude negative. Any other text keeps the value positive.
                if (_geodeticBaseControl.LatNorthing.Value == "S") latitude = -latitude;

                temp = int.Parse(_geodeticBaseControl.LonMin.Value) + double.Parse(_geodeticBaseControl.LonSec.Value, CultureInfo.InvariantCulture) / 60;
                double longitude = int.Parse(_geodeticBaseControl.LonDeg.Value) + temp / 60;
                if (_geodeticBaseControl.LonEasting.Value == "W") longitude = -longitude;

                // Altitude goes to the Geodetic constructor, while the angles and the datum system
                // are set afterwards as properties.
                Geodetic result = new Geodetic(double.Parse(_geodeticBaseControl.Alt.Value, CultureInfo.InvariantCulture)) { BDeg = latitude, LDeg = longitude, EllipsoidString = _geodeticBaseControl.Sys.Value };

                return result;
            }
        }

        /// <summary>
        /// Exposes the private composite as a plain ControlBase.
        /// </summary>
        public ControlBase GetBase()
        {
            return _geodeticBaseControl;
        }

        public bool CheckControls()
        {
            return _geodeticBaseControl.CheckControls();
        }

        private class GeodeticBaseControl : ControlBase
        {
            public ControlBase Sys { get; private set; }
            public ControlBase LatNorthing { get; private set; }
            public ControlBase LatDeg { get; private set; }
            public ControlBase LatMin { get; private set; }
            public ControlBase LatSec { get; private set; }
            public ControlBase LonEasting { get; private set; }
            public ControlBase LonDeg { get; private set; }
            public ControlBase LonMin { get; private set; }
            public ControlBase LonSec { get; private set; }
            public ControlBase Alt { get; private set; }

            private readonly List<ControlBase> _list = new List<ControlBase>();

            public GeodeticBaseControl(object toolTip)
            {
                ToolTip = toolTip;
                Sys = new ControlBase();
                LatNorthing = new ControlBase();
                LatDeg = new ControlBase();
                LatMin = new ControlBase();
                LatSec = new ControlBase();
                LonEasting = new ControlBase();
                LonDeg = new ControlBase();
                LonMin = new ControlBase();
                LonSec = new ControlBase();
                Alt = new ControlBase();
                _list = new List<ControlBase> { Sys, LatNorthing, LatDeg, LatMin, LatSec, LonEasting, LonDeg, LonMin, LonSec, Alt };

                // Changed подписываемся на всех 
                foreach (ControlBase control in _list)
                {
                    control.PropertyChanged += c_PropertyChanged;
                }

                // The hemisphere choices are fixed. Sys starts empty until SetDatums supplies the
                // systems.
                LatNorthing.AvailableValues = new List<string> { "N", "S" };
                LonEasting.AvailableValues = new List<string> { "E", "W" };

                Sys.AvailableValues = new List<string>();

                Alt.Error = "error";
            }

            /// <summary>
            /// Only a child switching IsChanged on reaches the composite; a child switching it off
            /// leaves the composite flag as it is.
            /// </summary>
            private void c_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName != "IsChanged") return;
                var controlBase = sender as ControlBase;
                if (controlBase == null) return;

                if (controlBase.IsChanged)
                {
                    IsChanged = true;
                }
            }

            public override string Value
            {
                get
                {
                    double tempLatSec;
                    double.TryParse(LatSec.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out tempLatSec);
                    double tempLonSec;
                    double.TryParse(LonSec.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out tempLonSec);
                    double tempAlt;
                    double.TryParse(Alt.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out tempAlt);

                    // Degrees and minutes are copied as typed, while seconds and altitude are
                    // reparsed and reformatted, becoming 0 when they do not parse. Example output:
                    // "{A,N55d30m36.000000s,E37d10m5.500000s,120.0000}".
                    return string.Format(CultureInfo.InvariantCulture, "{{{0},{1}{2}d{3}m{4:0.000000}s,{5}{6}d{7}m{8:0.000000}s,{9:0.0000}}}", Sys.Value, LatNorthing.Value,
                        LatDeg.Value, LatMin.Value, tempLatSec, LonEasting.Value, LonDeg.Value, LonMin.Value, tempLonSec, tempAlt);// comma's must be!!
                }
                set
                {
                    try
                    {
                        // If the coordinate parse throws, no part is written. If it returns fewer
                        // than nine items, the parts assigned before the missing index keep their
                        // new values. In both cases the exception is logged and swallowed.
                        var value1 = ParseUtils.ParseGeodeticCoordinats(value);
                        Sys.Value = ParseUtils.ParseGeodeticCoordinateSys(value);
                        LatNorthing.Value = value1[0];
                        LatDeg.Value = value1[1];
                        LatMin.Value = value1[2];
                        LatSec.Value = value1[3];
                        LonEasting.Value = value1[4];
                        LonDeg.Value = value1[5];
                        LonMin.Value = value1[6];
                        LonSec.Value = value1[7];
                        Alt.Value = value1[8];
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceError(ex);
                    }
                }
            }

            public override bool IsChanged
            {
                get { return _isChanged; }
                set
                {
                    _isChanged = value;
                    // Only a reset cascades: false clears every sub-control's flag, while true
                    // touches only the composite.
                    if (!value)
                    {
                        foreach (var control in _list)
                        {
                            control.IsChanged = false;
                        }
                    }

                    RaisePropertyChanged("IsChanged");
                }
            }

            /// <summary>
            /// Checks only that each part has text, not that it is numeric, so the Geodetic getter
            /// can still throw after this returns true.
            /// </summary>
            public bool CheckControls()
            {
                return !string.IsNullOrEmpty(Sys.Value)
                      && !string.IsNullOrEmpty(LatNorthing.Value)
                      && !string.IsNullOrEmpty(LatDeg.Value)
                      && !string.IsNullOrEmpty(LatMin.Value)
                      && !string.IsNullOrEmpty(LatSec.Value)
                      && !string.IsNullOrEmpty(LonEasting.Value)
                      && !string.IsNullOrEmpty(LonDeg.Value)
                      && !string.IsNullOrEmpty(LonMin.Value)
                      && !string.IsNullOrEmpty(LonSec.Value)
                      && !string.IsNullOrEmpty(Alt.Value);
            }

            public override Gnss.Greis.IGreisCommand[] GetSaveCommand()
            {
                // The "gps" segment is dropped from the name passed as the command's second
                // argument, so "ref/pos/gps/x" becomes "ref/pos//x". Name itself is passed
                // unchanged as the first argument.
                var pos = Name.Replace("ref/pos/gps/", "ref/pos//").Replace("ref/arp/gps/", "ref/arp//");
                return new Gnss.Greis.IGreisCommand[] { new Gnss.Greis.GreisCommand(Gnss.Greis.GreisCommandType.SET, Name, pos, Value, "") { IsList = IsList } };
            }
        }
    }
}
