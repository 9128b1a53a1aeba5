using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Gnss;
using Utilities;

namespace ReceiverControls
{
    /// <summary>
    /// The antenna filter of SatControl: a check box per antenna that the satellites (SatInfo,
    /// as the AN message gives it) come from; each change raises AntFilterChanged with every
    /// antenna and whether it is checked.
    /// </summary>
    public partial class AntennSelector
    {
        public static readonly RoutedEvent AntFilterChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(AntFilterChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AntennSelector));

        private readonly ObservableCollection<TemplateOption<char>> _options = new ObservableCollection<TemplateOption<char>>();

        public AntennSelector()
        {
            InitializeComponent();
            ants.ItemsSource = _options;
        }

        public event RoutedEventHandler AntFilterChanged
        {
            add { AddHandler(AntFilterChangedEvent, value); }
            remove { RemoveHandler(AntFilterChangedEvent, value); }
        }

        /// <summary>
        /// Antennas seen for the first time are added checked; satellites with no antenna ('\0',
        /// no AN message) add none.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(DataContext is IEnumerable<SatInfo> sats))
                return;
            foreach (var ant in sats.Select(s => s.Antenna).Where(a => a != default(char)).Distinct())
            {
                if (_options.All(o => o.Value != ant))
                    _options.Add(new TemplateOption<char> { Value = ant, Description = ant.ToString(), Checked = true });
            }
        }

        private void CheckBox_Changed(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new AntFiterEventArgs(AntFilterChangedEvent, _options.Select(o => (o.Value, o.Checked)).ToList()));
        }
    }
}
