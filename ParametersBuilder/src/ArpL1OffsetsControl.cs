using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace ParametersBuilder
{
    /// <summary>
    /// The ARP to L1 phase centre offsets group (east, north, up in metres), read by the
    /// reference position panel to move a position between ARP and APC.
    /// </summary>
    public class ArpL1OffsetsControl : ControlContainer
    {
        public void Init(IControlContainer container, string name)
        {
            Label = name;
            Items = container.Items;
            ItemsSource = container.Items;
            Style = container.Style;
            Content = this;
        }

        public double Easting => GetOffset(0);

        public double Northing => GetOffset(1);

        public double HeightOffset => GetOffset(2);

        /// <summary>
        /// The receiver changes the offsets with the antenna, so the page is read again.
        /// </summary>
        public void OnAntChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
                IsLoaded = false;
        }

        /// <summary>
        /// The offsets are the items of one array control ("{e,n,u}") or the first three
        /// controls; a missing or unreadable offset is 0.
        /// </summary>
        private double GetOffset(int index)
        {
            var controls = GetControls().Values.ToList();
            string text = null;
            if (controls.Count == 1 && controls[0] is IValueArrayHolder array)
            {
                if (array.ValueArray.Count > index)
                    text = array.ValueArray[index].Value?.ToString();
            }
            else if (controls.Count > index)
            {
                text = controls[index].Value;
            }
            double offset;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out offset) ? offset : 0;
        }
    }
}
