/*
 * Groups the ARP and APC PositionHandlers with the ARP-to-L1 offsets editor and converts one
 * reference point into the other. Init adopts these controls from a source container, seeds datums
 * into each handler and gives each handler a back-reference. The handlers' buttons use that
 * back-reference to call the GetPositionFrom methods here. Those methods take the offsets as ENU,
 * add them to an ARP value or deduct them from an APC value, and write the result into the
 * opposite handler. DataContext holds a boxed int that the handlers read as the choice between
 * geodetic (0) and cartesian (1) entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Utilities;
using AuxControls;

namespace ParametersBuilder
{
    /// <summary>
    /// ItemsControl for arp and apc and ArpL1Offsets
    /// </summary>
    public partial class RefPositionHandler : IControlContainer
    {
        readonly List<object> _items = new List<object>();
        public RefPositionHandler()
        {
            InitializeComponent();
            // Starts on the geodetic representation; PositionHandler casts this value back to int,
            // so it must stay a boxed int.
            DataContext = (object) 0;
            Label = "Reference Position";
        }

        public string Label { get; set; }
        public object Content { get; set; }
        public bool IsLoaded { get; set; }
        public bool IsTabContainer { get; set; }
        public TabControl TabControl { get; set; }
        public new System.Collections.IEnumerable Items { get { return _items; } set { } }
        public bool IsCollapsed => Visibility == Visibility.Collapsed;
        public Dictionary<string, ControlBase> GetControls()
        {
            var list = ControlContainer.getControls(Items, false);
            return list;
        }

        public Dictionary<string, ControlBase> GetEditedControls()
        {
            return ControlContainer.getControls(Items, true);
        }

        public Dictionary<string, ControlBase> GetConfigurationControls()
        {
            return ControlContainer.GetConfigurationControls(Items);
        }

        public Dictionary<string, ControlBase> GetReadOnlyControls()
        {
            return ControlContainer.GetReadOnlyControls(Items);
        }

        public Dictionary<string, ControlBase> GetDependentControls()
        {
            return ControlContainer.GetDependentControls(Items);
        }

        /// <summary>
        /// Marks the offsets editor as not loaded before handing it out, and returns null when the
        /// group holds no offsets editor.
        /// </summary>
        public IControlContainer GetOffsetsContainer()
        {
            var offsets = ArpL1OffsetsGroup.Content as ArpL1OffsetsControl;
            if (offsets != null)
            {
                offsets.IsLoaded = false;
            }
            return offsets;
        }

        /// <summary>
        /// Each PositionHandler goes to the ARP or APC group according to its IsArp flag. With
        /// several non-ARP handlers, the last one ends up in the APC group, though all of them are
        /// added to the items. Datums are split on any CR or LF with blank entries dropped. Only
        /// the first offsets editor is adopted.
        /// </summary>
        public void Init(IControlContainer container)
        {
            foreach (var ct in container.Items.OfType<PositionHandler>())
            {
                if (ct.IsArp)
                {
                    ArpGroup.Content = ct;
                }
                else
                {
                    ApcGroup.Content = ct;
                }
                ct.InitDatums(DatumHelper.Datums.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList());
                _items.Add(ct);
                ct.RefPosition = this;
            }
            var pos = container.Items.OfType<ArpL1OffsetsControl>().FirstOrDefault();
            if (pos != null)
            {
                ArpL1OffsetsGroup.Content = pos;
                _items.Add(pos);
            }
        }

        /// <summary>
        /// Does nothing when no APC handler is present. The ellipsoid name is copied across so the
        /// APC keeps the datum label of the input.
        /// </summary>
        public void GetPositionFromArpGeodetic(Geodetic geodeticValue)
        {
            if (geodeticValue == null)
            {
                throw new ArgumentNullException(nameof(geodeticValue));
            }
            var apc = ApcGroup.Content as PositionHandler;

            if (apc == null)
            {
                return;
            }
            var enu = GetEnu();

            //наложить на геодезическую
            var geodetic = GeodeticUtilities.AddOffsetsToGeodetic(geodeticValue, enu);
            geodetic.EllipsoidString = geodeticValue.EllipsoidString;
            apc.SetGeodeticPosition(geodetic);
        }

        public void GetPositionFromArpCartesian(Cartesian cartesianValue)
        {
            if (cartesianValue == null)
            {
                throw new ArgumentNullException(nameof(cartesianValue));
            }
            var apc = ApcGroup.Content as PositionHandler;

            if (apc == null)
            {
                return;
            }
            var enu = GetEnu();

            //наложить на геоцентрическую
            var cart = GeodeticUtilities.AddOffsetsToCartesian(cartesianValue, enu);
            cart.EllipsoidString = cartesianValue.EllipsoidString;
            apc.SetCartesianPosition(cart);
        }

        /// <summary>
        /// The inverse of the ARP direction: the offsets are deducted and the result goes to the
        /// ARP handler.
        /// </summary>
        public void GetPositionFromApcGeodetic(Geodetic geodeticValue)
        {
            if (geodeticValue == null)
            {
                throw new ArgumentNullException(nameof(geodeticValue));
            }
            var arp = ArpGroup.Content as PositionHandler;

            if (arp == null)
            {
                return;
            }
            var enu = GetEnu();

            var geodetic = GeodeticUtilities.DeductOffsetsFromGeodetic(geodeticValue, enu);
            geodetic.EllipsoidString = geodeticValue.EllipsoidString;
            arp.SetGeodeticPosition(geodetic);
        }

        public void GetPositionFromApcCartesian(Cartesian cartesianValue)
        {
            if (cartesianValue == null)
            {
                throw new ArgumentNullException(nameof(cartesianValue));
            }
            var arp = ArpGroup.Content as PositionHandler;

            if (arp == null)
            {
                return;
            }
            var enu = GetEnu();

            var cart = GeodeticUtilities.DeductOffsetsFromCartesian(cartesianValue, enu);
            cart.EllipsoidString = cartesianValue.EllipsoidString;
            arp.SetCartesianPosition(cart);
        }

        /// <summary>
        /// Without an offsets editor a default-constructed ENU is used; otherwise easting, northing
        /// and height offset map to E, N and U.
        /// </summary>
        private ENU GetEnu()
        {
            var enu = ArpL1OffsetsGroup.Content as ArpL1OffsetsControl;
            var result = enu == null
                ? new ENU()
                : new ENU {E = enu.Easting, N = enu.Northing, U = enu.HeightOffset};
            return result;
        }

        /// <summary>
        /// Splits on CRLF pairs only, keeps the lines that contain "=", and returns the trimmed
        /// text before the first "=". Example: "A = 1\r\nB=2\r\nnote" gives ["A", "B"]. Because
        /// empty split parts are removed, a line such as "=x" yields "x".
        /// </summary>
        public static List<string> ParseDatums(string datums)
        {
            var values = datums.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            return (from str in values.Where(str => str.Contains("=")) select str.Split(new[] { "=" }, StringSplitOptions.RemoveEmptyEntries)[0].Trim()).ToList();
        }
    }
}
