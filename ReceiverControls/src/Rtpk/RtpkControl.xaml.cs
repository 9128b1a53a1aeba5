/*
 * Code-behind for the RTPK panel. The constructor binds each RoutedCommand found in the control's
 * resources to Execute, passing the resource key as the command name, with the command always
 * enabled. Execute needs a connected IGnssViewModel as DataContext; it dispatches by key, reports
 * the result, and refreshes the collector afterwards. On Loaded the model is prepared and a
 * polling loop started, and on Unloaded that loop is cancelled through the shared
 * _cancelationTokenSource. Two filters split the receiver file list into data files and RTPK JSON
 * reports.
 */
using Controllers.Receiver;
using Gnss;
using Newtonsoft.Json.Linq;
using NetInterfaces;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ReceiverControls.Rtpk
{
	/// <summary>
	///   Логика взаимодействия для RtpkControl.xaml
	/// </summary>
	public partial class RtpkControl : UserControl
    {
    #region Instances
    /// <summary>
    /// Set and cleared by StartUpdateAsync, and cancelled through by StopUpdate.
    /// </summary>
    private CancellationTokenSource _cancelationTokenSource;
    #endregion

		#region Constructors

		public RtpkControl()
		{
      InitializeComponent();

      foreach (var resKey in Resources.Keys)
      {
        var com = Resources[resKey] as RoutedCommand;
        if (com != null)
        {
          // The key string is copied per resource, so each binding dispatches its own key.
          var keyStr = resKey.ToString();
          CommandBindings.Add(
          new CommandBinding(
          com,
          async (s, e) =>
          {
            await Execute(keyStr, e.Parameter);
          },
          (s, e) =>
          {
            e.CanExecute = true;
          }
          ));
        }
      }
    }
    #endregion

    #region Handlers


    private async Task Execute(string key, object parameter)
    {
      var res = DataContext;
      var model = res as IGnssViewModel;
      if (model == null)
        return;

      if (!model.Connected)
      {
        // When not connected, only the error box is shown; ClearAction and the collector refresh
        // are skipped.
        AuxControls.UIUtilities.ShowErrorMessageBox(LocalResources.Properties.Resources.NoAvChannelString);
        return;
      }
      model.ClearAction();

      try
      {
        OperationResult res2;
        switch (key)
        {
          case "cmdStartRtpkFile":
            {
              // The command parameter must be a char; any other type throws InvalidCastException,
              // which the catch below reports through FinishError.
              res2 = await model.RtpkViewModel.StartCollectingAsync(model, (char)parameter);
              break;
            }
          case "cmdStopRtpkFile":
            {
              res2 = await model.RtpkViewModel.StopCollectingAsync(model, (char)parameter);
              break;
            }

          case "cmdStartRtpk":
            {
              res2 = await model.RtpkViewModel.StartProcessingAsync(model);
              break;
            }

          case "cmdDownloadRtpkFile" :
            {
              // The parameter's text is used as the report name on the receiver and as the default
              // file name.
              res2 = await DownloadReport(model,parameter.ToString());
              break;
            }

          default:
            // An unknown key returns without FinishAction, but the finally block still runs.
            return;
        }
     
        model.FinishAction(res2);
      }
      catch (Exception ex)
      {
        model.FinishError(ex.Message);
      }
      finally
      {
        // Runs after success, failure or an unknown key, so the collector view is refreshed in
        // every case.
        model.RtpkViewModel.UpdateCollectorAsync(model);
      }
    }
    /// <summary>
    /// Empty report text gives Error, a cancelled save dialog gives Cancel, and otherwise the text
    /// is written to the chosen path and Complete is returned.
    /// </summary>
    private async Task<OperationResult> DownloadReport(IGnssViewModel model, string reportName)
    {
      var report = await model.RtpkViewModel.GetReportAsync(model, reportName);
      if (string.IsNullOrEmpty(report))
        return OperationResult.Error;

      var path = AuxControls.UIUtilities.GetSaveFilePath(reportName, LocalResources.Properties.Resources.SaveRtpkReportString, Config.Instance.LastPathDownload, ReceiverControls.Constants.JsonFilterString);

      if (string.IsNullOrEmpty(path))
        return OperationResult.Cancel;

      File.WriteAllText(path, report);
      return OperationResult.Complete;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Polls every second while the control is visible and connected. When an update returns false
    /// and nothing is recording, it waits 5 seconds instead. It runs until StopUpdate cancels; an
    /// exception from an update is ignored and polling goes on.
    /// </summary>
    public async Task StartUpdateAsync(IGnssViewModel model)
    {
      // Each call gets its own source and stores it in the field, so StopUpdate reaches the most
      // recently started loop.
      var cts = new CancellationTokenSource();
      _cancelationTokenSource = cts;
      using (cts)
      {
        try
        {
          cts.Token.ThrowIfCancellationRequested();
          while (!cts.IsCancellationRequested)
          {
            int timeout = 1000;
            // While the control is hidden or disconnected, no update is made and the loop waits 1
            // s.
            if (this.IsVisible && model.Connected)
            {
              try
              {
                // UpdateAsync returning false while not recording raises the wait to 5000 ms;
                // false while recording, or true, keeps 1000 ms.
                if (model.RtpkViewModel != null)
                  if (!await model.RtpkViewModel.UpdateAsync(model))
                    if (!model.RtpkViewModel.IsRecording)
                      timeout = 5000;
              }
              catch (Exception)
              {
              }
            }
            // Checked before the wait, since Task.Delay gets no token; a cancel during a wait is
            // seen on the next check, up to 5 s later.
            if (cts.IsCancellationRequested)
              break;
            await Task.Delay(timeout);
          }
        }
        catch (TaskCanceledException)
        {
        }
        catch (Exception)
        {
        }
        finally
        {
          // The field is cleared only if it still holds this loop's source, so a newer loop's
          // source is not lost when an older loop ends.
          if (_cancelationTokenSource == cts)
            _cancelationTokenSource = null;
        }
      }
    }

    /// <summary>
    /// Only requests cancellation; the loop itself disposes the source and clears the field.
    /// </summary>
    private void StopUpdate()
    {
      if (_cancelationTokenSource != null)
      {
        if (!_cancelationTokenSource.IsCancellationRequested)
        {
          if (_cancelationTokenSource.Token.CanBeCanceled)
            _cancelationTokenSource.Cancel();
        }
      }
    }
    #endregion

    #region Public methods

    private void TelnerenFilesViewSource_Filter(object sender, FilterEventArgs e)
    {
      var f = e.Item as TelnerenFile;
      // Accepts non-hidden files other than ".json" and ".txt"; the comparison is case-sensitive,
      // so ".JSON" is accepted.
      e.Accepted = f != null ? (!f.IsHidden && !(f.Extension == ".json") && !(f.Extension == ".txt")) : false;
    }

    private void ReportsViewSource_Filter(object sender, FilterEventArgs e)
    {
      var f = e.Item as TelnerenFile;
      // Accepts only ".json" files whose names start with "rtpk", both matched case-sensitively.
      e.Accepted = f != null ? (f.Extension == ".json" && f.Name.StartsWith("rtpk")) : false;
    }


    /// <summary>
    /// Order matters: base parameters, then model creation, then initialization, then polling. The
    /// loop is not awaited, so the handler returns while polling continues.
    /// </summary>
    private async void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      var res = DataContext;
      var model = res as IGnssViewModel;
      if (model == null)
        return;
      await model.GetBaseParams();
      model.CreateRtpkModel();
      await model.RtpkViewModel.InitAsync(model);
      StartUpdateAsync(model);
    }

    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
      StopUpdate();
    }
    #endregion
  }
}
