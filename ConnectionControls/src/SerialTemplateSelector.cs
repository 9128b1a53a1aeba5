/*
 * Picks the WPF data template for a connection channel from the driver of its serial port, falling
 * back to a generic serial template for any driver not listed. Templates are looked up by key from
 * the container's resources.
 */
using System.Windows;
using System.Windows.Controls;
using Controllers.Connections;

namespace ConnectionControls.Connections
  {
  // choose template depending on serial driver type
  public class SerialTemplateSelector : DataTemplateSelector
    {
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
      {
      var element = container as FrameworkElement;
      if (element == null) return null;

      // The cast throws if the item is not an IConnectionChannel, while a channel whose port is
      // not a ComPort gets no template.
      var port = ((Controllers.IConnectionChannel)item).Port as Controllers.Connections.ComPort;
      if (port == null) return null;

      switch (port.Driver)
        {
        case Utilities.SerialDriver.JungoUsb:
          return element.FindResource("JgUsbSerTemplate") as DataTemplate;

        case Utilities.SerialDriver.Usb:
        case Utilities.SerialDriver.OsDefaultUsb:
        case Utilities.SerialDriver.FTD2XX_NI:
          return element.FindResource("UsbSerTemplate") as DataTemplate;

        case Utilities.SerialDriver.Bluetooth:
        case Utilities.SerialDriver.BluetoothSerial:
          return element.FindResource("BltTemplate") as DataTemplate;

        // Any driver not named above, including ones added to the enum later, lands here.
        default:
          return element.FindResource("SerialTemplate") as DataTemplate;
        }
      }
    }
  }
