/*
 * Hosts one reference point (ARP or APC) as a pair of editors, one geodetic and one cartesian,
 * whose base controls are the two entries of the items list. Init builds both editors from the
 * first two controls of a source container. The owning RefPositionHandler, set through
 * RefPosition, supplies the selected representation and does the conversion between ARP and APC.
 * Positions arrive either from a GNSS view model found up the visual tree or from the owner
 * through the Set methods. Ellipsoids named by non-W84 strings are resolved through a static cache
 * shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using LocalResources.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AuxControls;
using Controllers.Receiver;
using System.Text.RegularExpressions;
using System.Globalization;

namespace ParametersBuilder
{
    /// <summary>
    /// ItemsControl for geodetic and cartesian positions collection
    /// </summary>
    public partial class PositionHandler : IControlContainer
    {
        private PositionControl _geodeticControl;
        private CartesianPositionControl _cartesianControl;
        /// <summary>
        /// After a successful Init this holds the geodetic base control at index 0 and the
        /// cartesian one at index 1; the index-based methods below rely on that order.
        /// </summary>
        readonly List<object> _items = new List<object>();
        /// <summary>
        /// Holds the representation that was not edited in the last GetEditedControls call that
        /// found edits; GetDependentControls hands it out once so the other form can be refreshed.
        /// </summary>
        private ControlBase _refreshItem = null;
        public PositionHandler()
        {
            InitializeComponent();
        }

        public string Label { get; set; }
        public object Content { get; set; }
        public bool IsLoaded { get; set; }
        public bool IsTabContainer { get; set; }
        public TabControl TabControl { get; set; }
        public new System.Collections.IEnumerable Items { get { return _items; } set { } }
        public bool IsCollapsed => Visibility == Visibility.Collapsed;
        public RefPositionHandler RefPosition { get; set; }
        public Dictionary<string, ControlBase> GetControls()
        {
            return ControlContainer.getControls(Items, false);
        }

        /// <summary>
        /// Reads the representation selector from RefPosition.DataContext, a boxed int: 0 picks the
        /// geodetic base and 1 the cartesian. Only that control is checked for edits, and if any
        /// are found the other control is remembered in _refreshItem. Needs RefPosition set and
        /// Init completed, or the cast or indexing throws.
        /// </summary>
        public Dictionary<string, ControlBase> GetEditedControls()
        {
            var ind = (int)RefPosition.DataContext;
            var item = ind == 0 ? (ControlBase)_items[0] : (ControlBase)_items[1];
            var dict = ControlContainer.getControls(new List<object>{item}, true);
            if (dict.Count > 0)
            {
                _refreshItem = ind == 1 ? (ControlBase) _items[0] : (ControlBase) _items[1];
            }
            return dict;
        }

        public Dictionary<string, ControlBase> GetConfigurationControls()
        {
            return ControlContainer.GetConfigurationControls(Items);
        }

        public Dictionary<string, ControlBase> GetReadOnlyControls()
        {
            return ControlContainer.GetReadOnlyControls(Items);
        }

        /// <summary>
        /// Returns the remembered counterpart once and then clears it, so a second call without new
        /// edits yields an empty dictionary.
        /// </summary>
        public Dictionary<string, ControlBase> GetDependentControls()
        {
            var list = new Dictionary<string, ControlBase>();
            if (_refreshItem != null)
            {
                list = ControlContainer.getControls(new List<object>{_refreshItem}, false);
                _refreshItem = null;
            }
            return list;
        }

        public bool IsArp { get; set; }

        /// <summary>
        /// Takes the first two controls in the container's dictionary order: the first becomes the
        /// geodetic editor and the second the cartesian one, each reusing its tool tip and name.
        /// </summary>
        public void Init(IControlContainer container, string groupName)
        {
            Label = groupName;
            var controls = container.GetControls();
            var collection = controls.Values.ToList();
            // With fewer than two controls the editors stay null, so InitDatums and the Set
            // methods must not be called afterwards.
            if (collection.Count < 2) return;
            _geodeticControl = new PositionControl(collection[0].ToolTip, collection[0].Name);
            _items.Add(_geodeticControl.GetBase());
            GeodeticGroup.Content = _geodeticControl;
            _cartesianControl = new CartesianPositionControl(collection[1].ToolTip, collection[1].Name);
            _items.Add(_cartesianControl.GetBase());
            CartesianGroup.Content = _cartesianControl;
            // A first key containing "arp" marks this as the ARP handler. That handler keeps only
            // the button that pushes its value to the APC, while the other handler keeps the GNSS
            // button and the button that derives the ARP from the APC.
            if (controls.Keys.First().Contains("arp"))
            {
                GetPosition.Visibility = Visibility.Hidden;
                GetPositionFromApc.Visibility = Visibility.Hidden;
                IsArp = true;
            }
            else
                GetPositionFromArp.Visibility = Visibility.Hidden;
        }

        public void InitDatums(List<string> datums)
        {
            if (datums == null)
            {
                throw new ArgumentNullException(nameof(datums));
            }
            _geodeticControl.SetDatums(datums);
            _cartesianControl.SetDatums(datums);
        }

        /// <summary>
        /// Shared by all instances; it grows by one entry for each distinct non-W84 name resolved
        /// and is never cleared here.
        /// </summary>
        static readonly List<Ellipsoid> Ellipsoids = new List<Ellipsoid>();

        /// <summary>
        /// Formatting errors are shown in a message box instead of being propagated, and the
        /// editor's error text is cleared only on success.
        /// </summary>
        public void SetCartesianPosition(Cartesian cartesianValue)
        {
            try
            {
                _cartesianControl.GetBase().Value = CartesianPositionControl.SetCartesian(cartesianValue);
                _cartesianControl.GetBase().Error = string.Empty;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as SetCartesianPosition, applied to the geodetic editor.
        /// </summary>
        public void SetGeodeticPosition(Geodetic geodeticValue)
        {
            try
            {
                _geodeticControl.GetBase().Value = GeodeticUtilities.SetGeodeticCoordinates(geodeticValue);
                _geodeticControl.GetBase().Error = string.Empty;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Climbs through the enclosing UserControls until one has a DataContext that implements
        /// IGnssViewModel; if none does, the click does nothing. After the awaited fix, each
        /// non-null position overwrites its editor with the W84 text form.
        /// </summary>
        private async void GetPositionClick(object sender, RoutedEventArgs e)
        {
            IGnssViewModel model = null;
            FrameworkElement child = sender as FrameworkElement;
            while (true)
            {
                var element = UiHelper.FindVisualParent<UserControl>(child);
                if (element == null) break;
                model = element.DataContext as IGnssViewModel;
                if (model != null) break;
                child = element;
            }
            if (model == null) return;
            await model.GetPosition();
            if (model.GdPosition != null)
            {
                var lat = Coordinates.DDtoDMSStruct(model.GdPosition.Geo.BDeg, Coordinates.CoordinateType.Latitude);
                var lon = Coordinates.DDtoDMSStruct(model.GdPosition.Geo.LDeg, Coordinates.CoordinateType.Longitude);
                var alt = model.GdPosition.Geo.H;
                // Double braces are literal braces. Example: lat N, 55, 45, "20.5", lon E, 37, 36,
                // "10.25", height 150 gives {W84,N55d45m20.500000s,E37d36m10.250000s,150.0000}.
                _geodeticControl.GetBase().Value = string.Format(CultureInfo.InvariantCulture,
                    "{{{0},{1}{2}d{3}m{4:0.000000}s,{5}{6}d{7}m{8:0.000000}s,{9:0.0000}}}", "W84", lat.Heading, lat.DD,
                    lat.Mm,
                    double.Parse(lat.Ss, CultureInfo.InvariantCulture),
                    lon.Heading, lon.DD, lon.Mm, double.Parse(lon.Ss, CultureInfo.InvariantCulture),
                    alt);
                _geodeticControl.GetBase().Error = "";
            }
            if (model.CtPosition != null)
            {
                _cartesianControl.GetBase().Value =
                    string.Format(CultureInfo.InvariantCulture, "{{{0},{1},{2},{3}}}", "W84", model.CtPosition.X,
                        model.CtPosition.Y, model.CtPosition.Z);
                _cartesianControl.GetBase().Error = "";
            }
        }


        /// <summary>
        /// Derives the APC from this handler's value. The cartesian editor is used when the
        /// selector is 1 and its fields validate; otherwise the geodetic editor is tried, so a
        /// selector of 1 with an invalid cartesian entry falls back to geodetic. The ellipsoid is
        /// resolved before the value is handed to the owner.
        /// </summary>
        private void GetPositionFromArpClick(object sender, RoutedEventArgs e)
        {
            if (RefPosition == null)
            {
            }
            else if ((int) RefPosition.DataContext == 1 && _cartesianControl.CheckControls())
            {
                SetEllipsoidCartesian();
                RefPosition.GetPositionFromArpCartesian(_cartesianControl.Cartesian);
            }
            else if (_geodeticControl.CheckControls())
            {
                SetEllipsoidGeodetic();
                RefPosition.GetPositionFromArpGeodetic(_geodeticControl.Geodetic);
            }
            else
            {
                UIUtilities.ShowErrorMessageBox(LocalResources.Properties.Resources.FieldsFillString);
            }
        }

        /// <summary>
        /// The APC-side counterpart of the ARP click: the same editor choice is made, and the owner
        /// writes the result back into the ARP handler.
        /// </summary>
        private void GetPositionFromApcClick(object sender, RoutedEventArgs e)
        {
            if (RefPosition == null)
            {
            }
            else if ((int) RefPosition.DataContext == 1 && _cartesianControl.CheckControls())
            {
                SetEllipsoidCartesian();
                RefPosition.GetPositionFromApcCartesian(_cartesianControl.Cartesian);
            }
            else if (_geodeticControl.CheckControls())
            {
                SetEllipsoidGeodetic();
                RefPosition.GetPositionFromApcGeodetic(_geodeticControl.Geodetic);
            }
            else
                UIUtilities.ShowErrorMessageBox(LocalResources.Properties.Resources.FieldsFillString);
        }

        /// <summary>
        /// Only non-W84 names are resolved; for W84 the Ellipsoid property is left as the editor
        /// set it.
        /// </summary>
        private void SetEllipsoidCartesian()
        {
            if (_cartesianControl.Cartesian.EllipsoidString != "W84")
            {
                _cartesianControl.Cartesian.Ellipsoid = GetEllipsoid(_cartesianControl.Cartesian.EllipsoidString);
            }
        }

        private void SetEllipsoidGeodetic()
        {
            if (_geodeticControl.Geodetic.EllipsoidString != "W84")
            {
                _geodeticControl.Geodetic.Ellipsoid = GetEllipsoid(_geodeticControl.Geodetic.EllipsoidString);
            }
        }

        /// <summary>
        /// Returns the first cached ellipsoid with the same nameStr. On a miss it builds one and
        /// caches it, so later lookups of that name reuse the same instance.
        /// </summary>
        private Ellipsoid GetEllipsoid(string ellipsoidString)
        {
            var matches = Ellipsoids.Where(ell => ell.nameStr == ellipsoidString);
            foreach (var ellipsoid in matches)
            {
                return ellipsoid;
            }
            var newEllipsoid = GetDatumEllipsoid(ellipsoidString);
            Ellipsoids.Add(newEllipsoid);
            return newEllipsoid;
        }

        private Ellipsoid GetDatumEllipsoid(string ellipsoidString)
        {
            var parms = GetDatumEll(ellipsoidString);
            return parms.Length == 0 ? Ellipsoid.ELL_WGS_84 : ParseDatumEll(parms[0],ellipsoidString);
        }

        /// <summary>
        /// Reads the first brace-enclosed group of three comma-separated fields and builds the
        /// ellipsoid from the second and third fields, parsed with invariant culture; the first
        /// field is not used. Example: "{X,1.5,2.5}" gives new Ellipsoid(1.5, 2.5, name). Text
        /// without such a group yields ELL_WGS_84, and non-numeric fields make double.Parse throw.
        /// </summary>
        public static Ellipsoid ParseDatumEll(string ell, string name)
        {
            var regex = new Regex(@"{(.+?),(.+?),(.+?)}");
            var o = regex.Match(ell);
            return !o.Success
                ? Ellipsoid.ELL_WGS_84
                : new Ellipsoid(double.Parse(o.Groups[2].Value, CultureInfo.InvariantCulture),
                    double.Parse(o.Groups[3].Value, CultureInfo.InvariantCulture), name);
        }

        public static string[] GetDatumEll(string datum)
        {
            var list = new List<string>();
            return list.ToArray();
        }
    }
}
