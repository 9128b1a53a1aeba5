/*
 * Code-behind of a WPF user control that polls an IGnssViewModel taken from its DataContext. On
 * load it initializes the model, then passes a five-second period and a cancellation token to
 * TaskUtilities.Run for repeated updates; unloading cancels that token. Each update queries the
 * model only while the control is visible and the model connected. Double-clicking a text box
 * copies its text, and two buttons toggle the AGC monitor.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controllers.Receiver;
using Utilities;

namespace ReceiverControls
{
  /// <summary>
  /// Логика взаимодействия для FullInfoControl.xaml
  /// </summary>
  public partial class FullInfoControl : UserControl
  {
    /// <summary>
    /// Created by StartUpdate and cancelled by StopUpdate; null before the first start.
    /// </summary>
    private CancellationTokenSource _concelationTokenSourceInfoUpdate;

    public FullInfoControl()
    {
      InitializeComponent();
    }

    private async void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      Logger.TraceInfo("FullInfoControl_Loaded");

      var dc = DataContext;
      var model = dc as IGnssViewModel;
      // Without an IGnssViewModel context no polling starts.
      if (model == null) return;

      await model.Init();

      StartUpdate(model, TimeSpan.FromSeconds(5));
    }

    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
      Logger.TraceInfo("FullInfoControl_Unloaded");

      StopUpdate();
    }

    private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      Logger.TraceInfo("FullInfoControl_IsVisibleChanged " + IsVisible);
    }

    private async Task StartUpdate(IGnssViewModel model, TimeSpan period)
    {
      // Cancels any earlier loop before the field is replaced, so repeated loads don't run two
      // loops.
      StopUpdate();

      using (_concelationTokenSourceInfoUpdate = new CancellationTokenSource())
      {
        await TaskUtilities.Run(async () =>
          {
            await UpdateAction(model);
          },

          period, _concelationTokenSourceInfoUpdate.Token);
      }
    }

    private async Task UpdateAction(IGnssViewModel model)
    {
      // When hidden or disconnected, this update is skipped.
      if (IsVisible && model.Connected)
      {
        await model.GetBaseParams();
        await model.GetHdModeParams();
        await model.UpdateInfoParamsAsync();

        // Tilt state is requested only from receivers with an IMU.
        if (model.HasImu)
        {
          await model.GetTiltStateAsync();
        }
      }
    }

    private void StopUpdate()
    {
      if (_concelationTokenSourceInfoUpdate == null) return;

      TaskUtilities.CancelToken(_concelationTokenSourceInfoUpdate);
    }

    private void CopyOnDoubleClick(object sender, MouseButtonEventArgs e)
    {
      var tbox = (TextBox) sender; 
      if (tbox != null)
        Clipboard.SetDataObject(tbox.Text);
    }

    private void MonitorShow_Click(object sender, RoutedEventArgs e)
    {
      monitorShowButton.Visibility = Visibility.Collapsed;
      monitorAgc.Visibility = Visibility.Visible;
    }

    private void MonitorHide_Click(object sender, RoutedEventArgs e)
    {
      monitorAgc.Visibility = Visibility.Collapsed;
      monitorShowButton.Visibility = Visibility.Visible;
    }
  }
}
