using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Communication;
using Controllers;
using Utilities;

namespace ConnectionControls
  {
  /// <summary>
  /// Connection board of the main window; its DataContext is the CommunicationViewModel. Offers the
  /// protocol choice, the TCP entry and the serial/USB ports, each with Connect and Disconnect.
  /// </summary>
  public partial class ConnectionBoard : UserControl
    {
    public ConnectionBoard()
      {
      InitializeComponent();
      }

    // The TCP channels are listed beside the TCP entry, so the port list leaves out the blank TCP
    // channel that CommunicationViewModel keeps in Ports.
    private void BoardDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
      var model = DataContext as CommunicationViewModel;
      if (model == null)
        {
        portList.ItemsSource = null;
        return;
        }
      var view = new ListCollectionView(model.Ports);
      view.Filter = c => ((IConnectionChannel)c).Type != ConnectionChannelType.TCP;
      portList.ItemsSource = view;
      }

    // The port list is read again each time the board is shown.
    private void BoardIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
      if (IsVisible)
        UpdatePorts();
      }

    private void RefreshClick(object sender, RoutedEventArgs e)
      {
      UpdatePorts();
      }

    private void UpdatePorts()
      {
      var model = DataContext as CommunicationViewModel;
      if (model == null) return;
      try
        {
        model.UpdatePorts();
        }
      catch (Exception ex)
        {
        Logger.TraceError(ex);
        }
      }

    private async void ConnectClick(object sender, RoutedEventArgs e)
      {
      await Connect((sender as FrameworkElement)?.DataContext as IConnectionChannel);
      }

    /// <summary>
    /// The recent address chosen in the TCP entry becomes a channel of its own, kept in
    /// TcpConnections, so each address has its own state; a later connect reuses it.
    /// </summary>
    private async void TcpConnectClick(object sender, RoutedEventArgs e)
      {
      var model = DataContext as CommunicationViewModel;
      var port = model?.CurrentTcpPort;
      if (port == null || string.IsNullOrWhiteSpace(port.Address)) return;
      var channel = model.TcpConnections.FirstOrDefault(c => c.Port == port);
      if (channel == null)
        {
        channel = new ConnectionChannel(port);
        model.TcpConnections.Add(channel);
        }
      await Connect(channel);
      }

    // ConnectAsync returns only when the session ends, so the awaiting handler stays pending
    // while the device is connected. A channel that is connecting or connected is left alone.
    private async Task Connect(IConnectionChannel channel)
      {
      var model = DataContext as CommunicationViewModel;
      if (model == null || channel == null) return;
      var state = channel.State?.State;
      if (state == NetInterfaces.ConnectionState.Connecting || state == NetInterfaces.ConnectionState.Connected) return;
      try
        {
        await model.ConnectAsync(channel);
        }
      catch (Exception ex)
        {
        channel.State = PortState.GetErrorState(ex.Message);
        Logger.TraceError(ex);
        }
      }

    private async void DisconnectClick(object sender, RoutedEventArgs e)
      {
      var model = DataContext as CommunicationViewModel;
      var channel = (sender as FrameworkElement)?.DataContext as IConnectionChannel;
      if (model == null || channel == null) return;
      try
        {
        await model.DisconnectChannelAsync(channel);
        }
      catch (Exception ex)
        {
        Logger.TraceError(ex);
        }
      }
    }
  }
