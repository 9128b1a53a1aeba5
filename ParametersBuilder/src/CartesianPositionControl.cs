/*
 * Presents a Cartesian position as one composite control built from four sub-controls: datum
 * system, X, Y and Z. The composite's Value joins them into one braced, comma-separated string and
 * splits such a string back into the parts. The outer user control exposes the parts as a
 * Cartesian object and checks that none is empty. Any sub-control that reports IsChanged marks the
 * composite changed, and clearing the composite clears them all.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using Utilities;

namespace ParametersBuilder
{
    public partial class CartesianPositionControl : UserControl
    {
        private readonly CartesianBaseControl _baseControl;
        public CartesianPositionControl(object toolTip, string name)
        {
            _baseControl = new CartesianBaseControl(toolTip) { Name = name };
            DataContext = _baseControl;
            InitializeComponent();
        }

        public Cartesian Cartesian
        {
            get
            {
                // Unlike the composite Value getter, which turns bad numbers into 0, double.Parse
                // here throws on an empty or non-numeric part.
                Cartesian result = new Cartesian
                {
                    X = double.Parse(_baseControl.X.Value, CultureInfo.InvariantCulture),
                    Y = double.Parse(_baseControl.Y.Value, CultureInfo.InvariantCulture),
                    Z = double.Parse(_baseControl.Z.Value, CultureInfo.InvariantCulture),
                    EllipsoidString = _baseControl.Sys.Value
                };

                return result;
            }
        }

        public ControlBase GetBase()
        {
            return _baseControl;
        }

        public void SetDatums(List<string> datums)
        {
            _baseControl.Sys.AvailableValues = datums;
        }

        public bool CheckControls()
        {
            return _baseControl.CheckControls();
        }

        public class CartesianBaseControl : ControlBase
        {
            public ControlBase Sys { get; set; }
            public ControlBase X { get; set; }
            public ControlBase Y { get; set; }
            public ControlBase Z { get; set; }

            private readonly List<ControlBase> _list = new List<ControlBase>();

            public CartesianBaseControl(object toolTip)
            {
                ToolTip = toolTip;
                Sys = new ControlBase();
                X = new ControlBase();
                Y = new ControlBase();
                Z = new ControlBase();
                _list = new List<ControlBase> { Sys, X, Y, Z };

                // Changed подписываемся на всех
                foreach (ControlBase control in _list)
                {
                    control.PropertyChanged += c_PropertyChanged;
                }

                // Starts empty until SetDatums replaces it with the list of systems.
                Sys.AvailableValues = new List<string>();

                Z.Error = "error";
            }

            /// <summary>
            /// Propagates only upward changes: a child turning IsChanged on sets the composite's
            /// flag, while a child turning it off leaves the composite as it is.
            /// </summary>
            private void c_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName != "IsChanged") return;
                var controlBase = sender as ControlBase;
                if (controlBase == null) return;

                if (!controlBase.IsChanged) return;

                IsChanged = true;
            }

            public override string Value
            {
                get
                {
                    double tempX;
                    double.TryParse(X.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out tempX);
                    double tempY;
                    double.TryParse(Y.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out tempY);
                    double tempZ;
                    double.TryParse(Z.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out tempZ);
                    // Unparsable parts become 0 through TryParse. For example, sys "A", X "1.5", Y
                    // "-2" and Z "" give "{A,+1.50000000,-2.00000000,+0.0000}".
                    return SetCartesian(Sys.Value, tempX, tempY, tempZ);
                }
                set
                {
                    var cartesian = ParseUtils.ParseCartesian(value);
                    // Input that parses into fewer than four pieces leaves every part unchanged.
                    if (cartesian.Length < 4) return;
                    Sys.Value = cartesian[0];

                    X.Value = cartesian[1].Replace("+", ""); // даже если -0.00000001 строка начнется с +-

                    Y.Value = cartesian[2].Replace("+", "");

                    Z.Value = cartesian[3].Replace("+", "");
                }
            }

            public override bool IsChanged
            {
                get { return _isChanged; }
                set
                {
                    _isChanged = value;
                    // Only a reset cascades: setting false clears every sub-control's flag, while
                    // setting true touches only the composite.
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
            /// Checks only that each part has text, so a non-numeric part still passes.
            /// </summary>
            public bool CheckControls()
            {
                return !string.IsNullOrEmpty(Sys.Value)
                      && !string.IsNullOrEmpty(X.Value)
                      && !string.IsNullOrEmpty(Y.Value)
                      && !string.IsNullOrEmpty(Z.Value);
            }
        }

        /// <summary>
        /// Formats a Cartesian object into the same braced string that the composite Value getter
        /// produces.
        /// </summary>
        public static string SetCartesian(Cartesian cartesian)
        {
            return SetCartesian(cartesian.EllipsoidString, cartesian.X, cartesian.Y, cartesian.Z);
        }

        /// <summary>
        /// Signs are always written explicitly, with eight decimals for X and Y and four for Z. The
        /// invariant culture keeps the decimal separator a dot.
        /// </summary>
        private static string SetCartesian(string sys, double x, double y, double z)
        {
            return String.Format(CultureInfo.InvariantCulture, "{{{0},{1:+0.00000000;-0.00000000},{2:+0.00000000;-0.00000000},{3:+0.0000;-0.0000}{4}}}",
                    sys, x, y, z, string.Empty);
        }
    }
}
