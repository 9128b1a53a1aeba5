/*
 * Three WPF template selectors map a device view model to the Gnss, Modem or Terminal variant of a
 * DataTemplate for one display form: a compact navigation entry, a full view or a header. Each
 * looks the template up by key from the container's resource scope, so these keys must be defined
 * in resources reachable from wherever the selector is used.
 */
using Controllers.Modem;
using Controllers.Receiver;
using Controllers.Terminal;
using System.Windows;
using System.Windows.Controls;

namespace NetView_Modem
{
    /// <summary>
    /// Picks the compact navigation template.
    /// </summary>
    public class DeviceMinTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;

            // With no element to search resources from, or no item, returning null lets WPF fall
            // back to its default presentation.
            if (element == null || item == null)
                return null;

            item.GetType();

            // Order matters: an object implementing both IGnssViewModel and IModemViewModel gets
            // the Gnss template because that test runs first.
            if (item is IGnssViewModel)
            {
                // FindResource searches up the element tree and then application resources, and
                // throws if the key is absent; the as cast yields null if the key holds something
                // other than a DataTemplate.
                return element.FindResource("GnssNavTemplate") as DataTemplate;
            }
            else if (item is IModemViewModel)            
            {
                return element.FindResource("ModemNavTemplate") as DataTemplate;
            }
            else if (item is TerminalViewModel)
            {
                return element.FindResource("TerminalNavTemplate") as DataTemplate;
            }
            else throw new System.ApplicationException();
        }
    }


    /// <summary>
    /// Same type dispatch as the navigation selector, yielding the full-view template.
    /// </summary>
    public class DeviceFullTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;

            if (element == null || item == null)
                return null;

            item.GetType();

            if (item is IGnssViewModel)
            {
                return element.FindResource("GnssFullTemplate") as DataTemplate;
            }
            else if (item is IModemViewModel)
            {
                return element.FindResource("ModemFullTemplate") as DataTemplate;
            }
            else if (item is TerminalViewModel)
            {
                return element.FindResource("TerminalFullTemplate") as DataTemplate;
            }
            else throw new System.ApplicationException();
        }
    }

    /// <summary>
    /// Same dispatch again, yielding the header template; a new device kind needs a branch and a
    /// matching resource key in all three selectors.
    /// </summary>
    public class DeviceHeaderTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;

            if (element == null || item == null)
                return null;

            item.GetType();

            if (item is IGnssViewModel)
            {
                return element.FindResource("GnssHeaderTemplate") as DataTemplate;
            }
            else if (item is IModemViewModel)
            {
                return element.FindResource("ModemHeaderTemplate") as DataTemplate;
            }
            else if (item is TerminalViewModel)
            {
                return element.FindResource("TerminalHeaderTemplate") as DataTemplate;
            }
            else throw new System.ApplicationException();
        }
    }
}
