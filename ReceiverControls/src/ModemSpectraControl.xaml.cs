/*
 * Collects radio spectrum data from a GNSS modem through the IGnssViewModel in DataContext,
 * displays it through a DynRadioSpectraViewModel and saves each finished capture to a folder under
 * application data. RoutedCommands stored in the control's resources are bound to Execute, which
 * uses the resource key to start or stop collection. Starting runs collector Init, a parameter
 * wait and the collect pass, then caches the result to a timestamped file and refreshes
 * navigation. While the control is loaded, a loop refreshes the modem's spectrum port and state
 * every five seconds; unloading cancels it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AuxControls;
using Controllers;
using Controllers.GnssModem;
using Controllers.Receiver;
using GnssSpectraControls;
using LocalResources;
using ModemSpectraData;
using NetInterfaces;
using SpectraControls;
using Utilities;
using Path = System.IO.Path;
using Resources2 = LocalResources.Properties.Resources;

namespace ReceiverControls
{
  /// <summary>
  /// Logika interakcji dla klasy ModemSpectraControl.xaml
  /// </summary>
  public partial class ModemSpectraControl
  {
    public string SpectrumFolder
    {
      get
      {
        // Recomputed on every read as Constants.RadioSpecPath under the roaming application data
        // folder.
        var appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ReceiverControls.Constants.RadioSpecPath);
        return appData;
      }
    }
    public DynRadioSpectraViewModel SpecModel { get; } = new DynRadioSpectraViewModel();
    bool _init;
    /// <summary>
    /// Source for the periodic refresh loop; replaced on each StartUpdateAsync and cancelled by
    /// StopUpdate.
    /// </summary>
    private CancellationTokenSource _concelationTokenUpdate;

    public ModemSpectraControl()
    {
      InitializeComponent();
      // Every resource that is a RoutedCommand gets a binding whose key string selects the branch
      // in Execute; CanExecute is always true, so all gating happens inside Execute.
      foreach (var res in Resources.Keys)
      {
        var cmd = Resources[res] as RoutedCommand;
        if (cmd != null)
        {
          var keyStr = res.ToString();
          CommandBindings.Add(new CommandBinding(cmd, async (s, e) => 
          { 
            await Execute(keyStr, e); 
          }, (s, e) => e.CanExecute = true));
        }
      }
      // When radioTb raises NavigateUpdate, the navigation list is rebuilt from SpecModel.
      radioTb.NavigateUpdate += NavigateUpdate;
      SpecModel.SpecContol = radioSpec;
      radioTb.DataContext = SpecModel;
    }

    private async Task Execute(string key, ExecutedRoutedEventArgs e)
    {
      var model = DataContext as IGnssViewModel;
      if (model == null) return;
      // A connection or a locked state is required. A locked receiver then rejects every key
      // except cmdDaisyChainOff, which has no case below and leaves at the default branch after
      // ClearAction.
      if (!model.Connected && !model.HasLocked)
      {
        model.StartError(Resources2.NotConnectionsString);
        return;
      }
      if (model.HasLocked && key != "cmdDaisyChainOff")
      {
        model.StartError(Resources2.ReceiverBusyString);
        return;
      }
      model.ClearAction();
      var res = OperationResult.Ok;
      try
      {
        switch (key)
        {
          case "cmdSpecStart":
            SpecModel.IsAvail = false;
            res = await StartSpec(model);
            break;
          case "cmdSpecStop":
            res = StopSpec(model);
            break;
          default:
            return;
        }
        // Break, returned by StopSpec or by a cancelled capture, is reported as a cancel; Ok and
        // Error go to FinishAction.
        if (res == OperationResult.Break)
        {
          model.FinishCancel();
        }
        else
        {
          model.FinishAction(res);
        }
      }
      catch (Exception ex)
      {
        model.FinishError(ex.Message);
        Logger.TraceError(ex);
      }
      finally
      {
        if (model.InnerModem == null)
        {
          SpecModel.IsAvail = true;
        }
      }
    }

    private async Task Collect(RadioSpectrum radioSpec, IGnssViewModel model)
    {
      model.StartAction(ReceiverAction.SpectrumCollect);
      await radioSpec.StartSpec();
      radioSpec.LinkActionBlock(SpecModel.SpecAction);
      // Not awaited, so the parameter wait runs alongside Collect and sets up display parameters
      // whenever they arrive.
      WaitForParams(radioSpec);
      var ok = await radioSpec.Collect();
      if (radioSpec.IsCanceled)
      {
        model.FinishCancel();
      }
      else if (ok)
      {
        model.FinishAction(OperationResult.Ok);
      }
      else
      {
        model.FinishError(radioSpec.Error);
      }
      // Stopping the collector and completing the linked action block come after the outcome is
      // reported, so the last data reach SpecModel.SpecAction before returning.
      await radioSpec.Stop();
      await radioSpec.CompleteAction(SpecModel.SpecAction);
      model.FinishAction(OperationResult.Ok);
    }

    private OperationResult StopSpec(IGnssViewModel model)
    {
      model.StartAction(ReceiverAction.SpectrumStop);
      var radioSpec = model.RadioSpecCollector as RadioSpectrum;
      // With no RadioSpectrum collector there is nothing to cancel; otherwise Break tells Execute
      // to report a cancel.
      if (radioSpec == null) return OperationResult.Error;
      radioSpec.Cancel();
      return OperationResult.Break;
    }

    private async Task<OperationResult> StartSpec(IGnssViewModel model)
    {
      // Creates the collector that is read back from RadioSpecCollector on the next lines.
      model.CreateRadioSpecProc();
      model.StartAction(ReceiverAction.SpectrumCollect);
      var radioSpec = model.RadioSpecCollector as RadioSpectrum;
      if (! await radioSpec.Init()) 
      {
        model.FinishError(radioSpec.Error);
        return OperationResult.Error;
      }
      SpecModel.InitDyn();
      await Collect(radioSpec, model);
      model.StartAction(ReceiverAction.DownLoadFile);
      // The capture is cached whether it was cancelled, succeeded or failed, before the outcome is
      // mapped to a result.
      AutoCash(radioSpec, model.RcModel.StaticInfo);
      model.FinishAction(OperationResult.Ok);
      if (radioSpec.IsCanceled)
      {
        return OperationResult.Break;
      }
      if (string.IsNullOrEmpty(radioSpec.Error))
      {
        return OperationResult.Ok;
      }
      model.FinishError(radioSpec.Error);
      return OperationResult.Error;
    }

    private async Task WaitForParams(RadioSpectrum radioSpec)
    {
      // A null or empty error means the parameters arrived; only then are the dynamic display
      // parameters set up and the collector marked initialized.
      radioSpec.Error = await radioSpec.WaitForParams();
      if (string.IsNullOrEmpty(radioSpec.Error)) 
      {
        InitParamsDyn(radioSpec.SpectrumParams as ModemSpectrumParams);
        radioSpec.Initialized = true;
      }
    }

    private void InitParamsDyn(ModemSpectrumParams specParams)
    {
      var model = DataContext as IGnssViewModel;
      if (model == null) return;
      SpecModel.InitParamsDyn(specParams);
      // Closes the current stage as Ok and opens the SpectrumParams stage on the model.
      model.FinishAction(OperationResult.Ok);
      model.StartAction(ReceiverAction.SpectrumParams);
    }

    private void AutoCash(RadioSpectrum radioSpec, RcSettings staticInfo)
    {
      // UTC time formatted with the invariant culture as year.month.day_hour.minute.second plus
      // .spm, so file names sort by capture time; the timestamp passed to CashToFile is read again
      // and can differ slightly.
      var fileName = string.Format(CultureInfo.InvariantCulture, "{0:yyyy.MM.dd_HH.mm.ss}.spm", DateTime.UtcNow);
      var specInfo = new ReceiverSpectrumInfo(staticInfo);
      SpecModel.CashToFile(fileName, specInfo, DateTime.UtcNow, radioSpec.Title);
      // Navigation is cleared and the list rebuilt after the new file is written.
      SpecModel.Navigation = null;
      NavigateUpdate(null, null);
    }

    public void Init()
    {
      // Work runs once. Before a connected model is bound it returns without setting _init, so a
      // later call can retry.
      if (_init) return;
      var model = DataContext as IGnssViewModel;
      if (model == null || !model.Connected)
        return;
      // The model's CustomName and Id are passed with SpectrumFolder, so each device gets its own
      // folder.
      SpecModel.CreateSpectrFolder(SpectrumFolder, model.CustomName, model.Id);
      if (model.RadioSpecCollector == null || !model.RadioSpecCollector.IsCollecting)
      {
        UpdateNavigation(SpecModel);
      }
      _init = true;
    }
    private void NavigateUpdate(object sender, EventArgs e)
    {
      UpdateNavigation(SpecModel);
    }

    private void UpdateNavigation(SpectraViewModelBase specModel)
    {
      navigation.Show(specModel);
    }

    private async void UserControl_LoadedAsync(object sender, RoutedEventArgs e)
    {
      var model = DataContext as IGnssViewModel;
      if (model == null) return;
      // Init is skipped while a collection is running; the port and state are refreshed once
      // before the periodic loop starts.
      if (model.RadioSpecCollector == null || !model.RadioSpecCollector.IsCollecting)
      {
        Init();
      }
      await model.Modems.RefreshSpecPortAndStateAsync();      
      // Awaits the refresh loop, which only ends when cancelled, so this handler stays pending
      // while the control is loaded.
      await StartUpdateAsync(model, TimeSpan.FromSeconds(5));
    }

    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
      StopUpdate();
    }

    /// <summary>
    /// Changing the spectrum driver selection triggers an immediate port and state refresh.
    /// </summary>
    private async void SpecDriver_SelectionChangedAsync(object sender, SelectionChangedEventArgs e)
    {
      var model = DataContext as IGnssViewModel;
      if(model == null) return;
      await model.Modems.RefreshSpecPortAndStateAsync();
    }

    private async Task StartUpdateAsync(IGnssViewModel model, TimeSpan period)
    {
      // Cancels any earlier loop before its source is replaced, so only one loop keeps refreshing.
      StopUpdate();
      // The source is disposed when the loop returns.
      using (_concelationTokenUpdate = new CancellationTokenSource())
      {
        while (true)
        {
          try
          {
            // Cancellation ends the loop, either through this throw or through Task.Delay's
            // TaskCanceledException. Any other exception also ends it without being reported.
            _concelationTokenUpdate.Token.ThrowIfCancellationRequested();
            if (_concelationTokenUpdate.IsCancellationRequested)
            {
              return;
            }
            await Task.Delay(period, _concelationTokenUpdate.Token);
          }
          catch (TaskCanceledException)
          {
            return;
          }
          catch (Exception)
          {
            return;
          }
          // A tick does no refresh while the control is hidden, the model is disconnected or a
          // collection is running, but the loop keeps going.
          if (IsVisible)
          {
            if (!model.Connected) continue;
            if (model.RadioSpecCollector != null)
            {
              if (model.RadioSpecCollector.IsCollecting) continue;
            }
            await model.Modems.RefreshSpecPortAndStateAsync();
          }
        }
      }
    }
    private void StopUpdate()
    {
      // Before the first StartUpdateAsync there is no source to cancel.
      if (_concelationTokenUpdate == null) return;
      TaskUtilities.CancelToken(_concelationTokenUpdate);
    }

  }
}
