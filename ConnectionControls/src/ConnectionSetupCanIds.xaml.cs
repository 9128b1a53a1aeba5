/*
 * Shows a list of CAN id entries, each with in and out ids and counts, and reports any edit
 * through OnChange. The data property converts between that list and an XML string through
 * CanXmlUtilities: reading serializes the current items, and writing deserializes a string and
 * replaces all items with the result. Add, delete and text edits each raise OnChange with a null
 * sender and null arguments, so handlers cannot use either.
 */
namespace ConnectionControls.Connections
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using NetInterfaces;

    /// <summary>
    /// Interaction logic for ConnectionSetupCanIds.xaml
    /// </summary>
    public partial class ConnectionSetupCanIds : UserControl
    {
        public event System.EventHandler<System.EventArgs> OnChange;

        public ConnectionSetupCanIds()
        {
            this.InitializeComponent();
        }

        public string data
        {
            get
            {
                return CanXmlUtilities.SerializeToXmlString(this.listView.Items.Cast<CanXmlUtilities.CanIdContent>().ToArray());
            }

            set
            {
                List<CanXmlUtilities.CanIdContent> list = CanXmlUtilities.DeserializePropertiesFromXml(value);
                // An empty deserialized list gets one blank entry, so after a set the view always
                // holds at least one row to type into.
                if (list.Count == 0)
                {
                    list.Add(InitCanId());
                }

                this.listView.Items.Clear();
                foreach (var item in list)
                {
                    this.listView.Items.Add(item);
                }
            }
        }

        private static CanXmlUtilities.CanIdContent InitCanId()
        {
            return new CanXmlUtilities.CanIdContent { InId = string.Empty, InCount = string.Empty, OutId = string.Empty, OutCount = string.Empty };
        }

        private void AddClick(object sender, RoutedEventArgs e)
        {
            this.listView.Items.Add(InitCanId());
            if (this.OnChange != null)
            {
                this.OnChange(null, null);
            }
        }

        private void DeleteClick(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            // This removes whichever item equals the button's Content, so a row's entry is only
            // dropped if its delete button carries that entry as Content.
            this.listView.Items.Remove(button.Content);

            if (this.OnChange != null)
            {
                this.OnChange(null, null);
            }
        }

        private void TextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.OnChange != null)
            {
                this.OnChange(null, null);
            }
        }
    }
}
