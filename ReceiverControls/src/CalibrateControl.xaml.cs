/*
 * Hosts the receiver calibration screen, which turns each routed command kept in its resources
 * into one asynchronous step for compass, accelerometer levels, gyro, IMU or baseline calibration
 * against the bound IGnssViewModel. Execute stops the periodic sensor polling, runs the step,
 * reports its result through the model's StartAction/Finish calls, and restarts polling in every
 * case. The long-lived calibration process objects get their receiver on load. A background loop
 * built from StartUpdate, StartUpdateParams and StopUpdate shares one cancellation source. Boards
 * matched by IsCalibBlOnly get a reduced, baseline-only layout that skips sensor loading and
 * polling.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AuxControls;
using Controllers;
using Controllers.Receiver;
using Gnss;
using Gnss.Greis;
using Gnss.RcModels;
using GnssSpectraControls;
using DorvoTor;
using NetInterfaces;
using ReceiverControls.Converters;
using Utilities;
using LocalResources;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Markup;
using C1.WPF.Extended;
using Gnss.Calib;
using RoutedCommand = System.Windows.Input.RoutedCommand;

namespace ReceiverControls
{
  /// <summary>
  ///   Interaction logic for CalibrateControl.xaml
  /// </summary>
  public partial class CalibrateControl : UserControl
  {
    #region Properties

    /// <summary>
    /// Reads through the selector, so replacing CalibBlSelector.CalibBl on load changes which
    /// baseline process every later baseline command uses.
    /// </summary>
    public CalibBlProcess CalibBl
    {
      get { return CalibBlSelector.CalibBl; }
    }

    public string FileName { get; set; }

    /// <summary>
    /// True when the bound model's board name contains any of three board identifiers, compared
    /// case-insensitively as substrings; such boards get only baseline calibration, and StartUpdate
    /// does nothing for them.
    /// </summary>
    private bool IsCalibBlOnly
    {
      get
      {
        var model = DataContext as IGnssViewModel;
        // Example: a board string "x_tr_3si_y" upper-cases to "X_TR_3SI_Y", which contains
        // "TR_3SI", so the result is true; without a bound model it is false.
        return model != null && (model.Board.ToUpper().Contains(("TRE_DUO_IMU").ToUpper()) ||
                                 model.Board.ToUpper().Contains(("TR_3SI").ToUpper()) ||
                                 model.Board.ToUpper().Contains(("TR_3S_DUO").ToUpper()));
      }
    }


    #endregion

    #region Fileds

    /// <summary>
    /// Cancellation source of the running polling loop; StartUpdateParams creates and disposes it,
    /// and StopUpdate cancels it.
    /// </summary>
    private CancellationTokenSource _concelationTokenCompassUpdate;

    /// <summary>
    /// Model captured on load, so Unloaded stops the same model even if DataContext has changed
    /// since.
    /// </summary>
    private IGnssViewModel _curModel = null;


    /// <summary>
    /// Process objects are created once per control and reused across commands; InitCaliProcess
    /// gives them their receiver.
    /// </summary>
    public CalibProcess CalibCompass { get;  } = new CalibCompassProcess();
    public CalibProcess CalibAccel { get;} = new CalibAccelProcess();
    public CalibProcess CalibGyro { get; } = new CalibGyroProcess();
    public CalibProcess CalibImu { get; } = new CalibImuProcess();
    /// <summary>
    /// Holds the current baseline process, which is replaced when the control loads.
    /// </summary>
    public CalibBlSelector CalibBlSelector { get; } = new CalibBlSelector();

    #endregion

    #region Constructors

    /// <summary>
    /// Every RoutedCommand found in the control's resources is bound, and its resource key is
    /// passed to Execute as the command name, so a key must match one of Execute's cases to do
    /// anything.
    /// </summary>
    public CalibrateControl()
    {
      InitializeComponent();

      foreach (var key in Resources.Keys)
      {
        var command = Resources[key] as RoutedCommand;
        if (command == null) continue;

        var keyStr = key.ToString();
        // CanExecute is always true; whether a command runs is decided inside Execute from the
        // model's connection state.
        CommandBindings.Add(
          new CommandBinding(
            command,
            async (s, e) => await Execute(keyStr, e.OriginalSource as FrameworkElement, e.Parameter),
            (s, e) => e.CanExecute = true));
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Central dispatcher for all calibration commands. It does nothing without a connected model.
    /// Otherwise it clears the previous action and stops polling before the step runs. A Cancel
    /// result is reported with FinishCancel and any other result with FinishAction. An exception is
    /// reported through FinishError and logged.
    /// </summary>
    private async Task Execute(string key, FrameworkElement source, object parameter)
    {
      var model = DataContext as IGnssViewModel;
      if (model == null || !model.Connected) return;

      model.ClearAction();
      var result = OperationResult.Success;
      // Polling is stopped so the sensor stream and periodic updates do not run during the
      // calibration exchange; the finally block restarts it.
      StopUpdate(model);
      try
      {
        switch (key)
        {
          // The compass report flag is set after this step whatever its result.
          case "cmdCalibCompass":
            result = await CalibrateCompass(model);
            model.NeedCompassReoprt = true;
            break;
          case "cmdCalibCompassSave":
            result = await SaveCompassCalibrate(model);
            break;
          case "cmdCalibCompassCancel":
            result = await CancelCompassCalibrate(model);
            break;
          case "cmdCalibLevels":
            result = await CalibrateAccel(model);
            break;
          case "cmdCalibLevelsNext":
            // A parameter that is missing or not an integer ends the method before any result is
            // reported, but the finally block still restarts polling.
            int edge;
            if (parameter == null || !int.TryParse(parameter.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture,
              out edge)) return;
            result = await CalibrateAccelEdge(model, edge);
            // Report flags are set only once the accelerometer process reports all edges done; the
            // gyro report rides on the same edges when the gyro process is activated.
            if (result == OperationResult.Success && ((CalibAccelProcess)CalibAccel).Completed)
            {
              model.NeedAccelReoprt = true;
              if (((CalibGyroProcess)CalibGyro).IsActivated)
                model.NeedGyroReoprt = true;
            }
            break;
          case "cmdCalibAccelSave":
            result = await SaveAccelCalibrate(model);
            break;
          case "cmdCalibAccelCancel":
            result = await CancelAccelCalibrate(model);
            break;
          case "cmdCalibAccelAdd":
            result = await LevelsAccelSet(model);
            break;
          case "cmdCalibGyroEdge":
            int edgeInd;
            if (parameter == null || !int.TryParse(parameter.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture,
              out edgeInd)) return;

            // Only edge 0 initialises the gyro, and only once; other edges, or a repeat after
            // init, leave the result Success, which is then reported.
            if (edgeInd != 0 || ((CalibGyroProcess)CalibGyro).IsInited) break;

            result = await CalibrateGyroEdge(model, ReceiverAction.CalibGyroInit);
            break;
          case "cmdCalibGyro":
            result = await CalibrateGyroEdge(model);
            break;
          case "cmdSendCommand":
            if (parameter == null) return;
            // Synchronous: the text is written to the serial port, not sent to the receiver.
            result = SendCommandToTable(model, parameter.ToString());
            break;
          case "cmdSkipGyro":
            // Marks the gyro step as skipped; the result stays Success.
            CalibGyro.Deactivate();
            break;
          case "cmdCalibImu":
            // A successful run is saved unless the process was canceled, and IMU data is re-read;
            // the report is generated even when the calibration failed.
            result = await CalibrateImu(model);
            if (result == OperationResult.Success)
            {
              if (!CalibImu.IsCanceled)
              {
                result = await SaveImuCalibrate(model);
              }
              await model.ImuUpdate();
            }

             GenerateImuReport(model);

            break;
          case "cmdCancelImu":
            result = await CancelImuCalibrate(model);
            break;
          case "cmdCalibImuSave":
            // Only generates the report from the current IMU parameters and the stored "before"
            // values; nothing is written to the receiver.
            GenerateImuReport(model);
            break;
          case "cmdCalibBl":
            result = await CalibrateBl(model);
            break;
          case "cmdApplyBl":
            // The baseline state is refreshed only after the apply succeeds; otherwise the apply
            // result is reported.
            result = await ApplyBl(model);
            if (result != OperationResult.Success) break;
            result = await RefreshBl(model);
            break;
          case "cmdRefreshBl":
            result = await RefreshBl(model);
            break;
          case "cmdUpdateFixedLine":
            result = await UpdateFixedLine(model);
            if (result != OperationResult.Success) break;
            result = await RefreshBl(model);
            break;
          case "cmdCancelBl":
            // The refresh runs whether or not the cancel succeeded, and its own result is
            // discarded.
            result = await CancelBlCalibrate(model);
            await RefreshBl(model);
            break;
          default:
            return;
        }
        // Cancel is reported separately from other results so the model can mark the action as
        // aborted rather than failed.
        if (result == OperationResult.Cancel)
        {
          model.FinishCancel();
        }
        else
        {
          model.FinishAction(result);
        }
      }
      catch (Exception ex)
      {
        // The exception message becomes the action's error text.
        model.FinishError(ex.Message);
        Logger.TraceError(ex);
      }
      finally
      {
        // StartUpdate is not awaited here; polling resumes in the background after the method
        // returns.
        StartUpdate(model);
      }
    }

    /// <summary>
    /// Re-reads the dual-antenna baseline state; success means the state's Error text is empty
    /// after the update.
    /// </summary>
    public async Task<OperationResult> RefreshBl(IGnssViewModel model)
    {
      await model.DuoBaselineUpdate();
      if (String.IsNullOrEmpty(model.BlState.Error))
        return OperationResult.Success;
      else
        return OperationResult.Error;
    }
    /// <summary>
    /// Writes the calibrated baseline length as the fixed baseline length. A missing state or a NaN
    /// length returns Error without sending anything.
    /// </summary>
    public async Task<OperationResult> UpdateFixedLine(IGnssViewModel model)
    {
      if (model.BlState == null || Single.IsNaN(model.BlState.CalibLen)) return OperationResult.Error;
      await model.SendCommands(new[] { GreisParamUtilities.SetFixedBaseLineSetPack(model.BlState.CalibLen) });
      // The result comes from BlState.Error, not from the string returned by SendCommands.
      if (String.IsNullOrEmpty(model.BlState.Error))
        return OperationResult.Success;
      else
        return OperationResult.Error;
    }

    /// <summary>
    /// Sends the fixed length and the user-use flag from BlState. A non-empty send error is mapped
    /// through the model; otherwise the state's Error text decides the result.
    /// </summary>
    public async Task<OperationResult> ApplyBl(IGnssViewModel model)
    {
      var error = await model.SendCommands(GreisParamUtilities.BaseLineSetPack(model.BlState.FixedLen, model.BlState.UserUse));
      if (!String.IsNullOrEmpty(error))
        return model.GetActionResult(error);
      if (String.IsNullOrEmpty(model.BlState.Error))
        return OperationResult.Success;
      else
        return OperationResult.Error;
    }


    private async Task<OperationResult> SaveImuCalibration(IGnssViewModel model)
    {
      return await SaveImuCalibrate(model);
    }

    /// <summary>
    /// Runs init, then reads the compass state, then starts the calibration; the first failing
    /// step's result is returned, and start is skipped if init fails.
    /// </summary>
    private async Task<OperationResult> CalibrateCompass(IGnssViewModel model)
    {
      model.StartAction(ReceiverAction.CalibCompassInit);
      var error = await CalibCompass.InitCalibrate();
      var res = model.GetActionResult(error);
      if (res == OperationResult.Success)
      {
        await model.CompassUpdate();
        var err = await CalibCompass.StartCalibrate();
        res = model.GetActionResult(err);
      }
      return res;
    }

    /// <summary>
    /// Same init, refresh and start sequence as the compass, but IMU data is re-read once more at
    /// the end whatever the outcome.
    /// </summary>
    private async Task<OperationResult> CalibrateImu(IGnssViewModel model)
    {
      // The current raw gyro and IMU parameters are kept as "before" values for GenerateImuReport.
      if (model.Imu != null)
      {
        ((CalibImuProcess)CalibImu).GyroCalibParamsRawBefore = model.Imu.GyroCalibParamsRaw;
        ((CalibImuProcess)CalibImu).ImuCalibParamsRawBefore = model.Imu.CalibParamsRaw;
      }
      model.StartAction(ReceiverAction.CalibImuInit);
      var error = await CalibImu.InitCalibrate();
      var res = model.GetActionResult(error);
      if (res == OperationResult.Success)
      {
        await model.ImuUpdate();
        var err = await CalibImu.StartCalibrate();
        res = model.GetActionResult(err);
      }
      await model.ImuUpdate();
      return res;
    }

    private async Task<OperationResult> CancelImuCalibrate(IGnssViewModel model)
    {
      model.StartAction(ReceiverAction.CalibCancel);
      var error = await CalibImu.CancelCalibrate();
      return model.GetActionResult(error);
    }

    /// <summary>
    /// On a Taunus receiver, a Yes to the success prompt saves the calibration. Otherwise,
    /// including after a No there, the user is asked to switch to the new calibration when the
    /// receiver is not already using it. With no save or switch, the result is Success.
    /// </summary>
    private async Task<OperationResult> SaveImuCalibrate(IGnssViewModel model)
    {
      model.StartAction(ReceiverAction.CalibImuInit);
     
      if (model.RcModel.SpecificModel.Model == RcModel.Taunus &&
          UIUtilities.ShowConfirmationMessageBox(LocalResources.Properties.Resources.GyroCalibSuccessString) == MessageBoxResult.Yes)
      {
        var error = await CalibImu.SaveCalibrate();
        return model.GetActionResult(error);
      }
      if (!model.Imu.IsCurrentCalib && UIUtilities.ShowConfirmationMessageBox(LocalResources.Properties.Resources.GyroCalibSwitchString) == MessageBoxResult.Yes)
      {
        var error = await ((CalibImuProcess)CalibImu).SwitchCalibration();
        return model.GetActionResult(error);
      }
      return OperationResult.Success;
    }

    /// <summary>
    /// Adds the "before" parameters captured in CalibrateImu to the model's report parameters and
    /// asks the model to build the IMU report.
    /// </summary>
    private void GenerateImuReport(IGnssViewModel model)
    {
      var param = model.Imu.ReportParams;
        param.Add("offsets_before", ((CalibImuProcess)CalibImu).ImuCalibParamsRawBefore);
        param.Add("gyro_offsets_before", ((CalibImuProcess)CalibImu).GyroCalibParamsRawBefore);
        model.GenerateImuReport(param);
    }

    private async Task<OperationResult> SaveCompassCalibrate(IGnssViewModel model)
    {
      model.StartAction(ReceiverAction.CalibSave);
      var error = await CalibCompass.SaveCalibrate();
      return model.GetActionResult(error);
    }

    private async Task<OperationResult> CancelCompassCalibrate(IGnssViewModel model)
    {
      model.StartAction(ReceiverAction.CalibCancel);
      var error = await CalibCompass.CancelCalibrate();
      return model.GetActionResult(error);
    }

    private async Task<OperationResult> CalibrateAccel(IGnssViewModel model)
    {
      var error = await CalibAccel.InitCalibrate();
      var res = model.GetActionResult(error);
      if (res == OperationResult.Success)
        await model.LevelsUpdate();
      return res;
    }

    /// <summary>
    /// Records one accelerometer edge. Levels raw messages are streamed while the edge calibration
    /// runs, and the captured messages are saved as a raw report named after the edge, such as
    /// "edge_2" for edge 2, stamped with UTC time.
    /// </summary>
    private async Task<OperationResult> CalibrateAccelEdge(IGnssViewModel model, int edge)
    {
      model.StartAction(ReceiverAction.CalibStart);
      // When this value equals 10, the 100 Hz levels message set is used instead of the default
      // one.
      var ms = await model.RcModel.GetMsint();

      using (var rawStream = new RawStreamer(model.RcModel as GnssReceiver)
      {
        Em = new[] { ms == 10 ? GreisParamUtilities.LevelsRaw100HzEm : GreisParamUtilities.LevelsRawEm },
        Dm = new[] { GreisParamUtilities.LevelsRawDm },
        WrapId = 50
      })
      {
        // Streaming starts before the calibration step so that the whole step is captured.
        rawStream.StartNonEpochStream();
        var error = await CalibAccel.StartCalibrate();
        rawStream.StopNonEpochStream();

        var raw = rawStream.GetRawMessages();
        // The report is written even when the calibration returned an error; the error is mapped
        // only afterwards.
        model.GenerateRawReport(raw, "edge_" + edge, DateTime.UtcNow);
        rawStream.Clear();
        return model.GetActionResult(error);
      }
    }

    private async Task<OperationResult> CalibrateGyro(IGnssViewModel model,
      ReceiverAction action = ReceiverAction.CalibGyroInit)
    {
      model.StartAction(action);
      var error = await CalibGyro.InitCalibrate();
      var res = model.GetActionResult(error);
      if (res == OperationResult.Success)
        await model.GyroUpdate();
      return res;
    }

    /// <summary>
    /// Starts a CalibGyroEdge action, then the inner call starts the given action (CalibGyroInit
    /// from the edge-0 command), runs gyro init and a gyro refresh, and finally starts the
    /// calibration only if init succeeded.
    /// </summary>
    private async Task<OperationResult> CalibrateGyroEdge(IGnssViewModel model,
      ReceiverAction action = ReceiverAction.CalibGyroEdge)
    {
      var startAction = ReceiverAction.CalibGyroEdge;
      model.StartAction(startAction);

      var res = await CalibrateGyro(model, action);
      if (res != OperationResult.Success)
        return res;
      var error = await CalibGyro.StartCalibrate();
      return model.GetActionResult(error);
    }

    /// <summary>
    /// The command is sent whether or not the gyro process is ready; readiness only picks which
    /// action is reported.
    /// </summary>
    private OperationResult SendCommandToTable(IGnssViewModel model, string command)
    {
      var action = ((CalibGyroProcess)CalibGyro).IsReady ? ReceiverAction.CalibGyroSendCommand : ReceiverAction.CalibGyroSendCommandError;
      model.StartAction(action);

      var error = SendCommandToCOM1(command);

      return model.GetActionResult(error);
    }

    /// <summary>
    /// Opens COM1 at 115200 baud, 8 data bits, no parity and one stop bit, and writes the command
    /// as ASCII followed by a newline. It returns an empty string on success, or an error text when
    /// opening fails or an exception is thrown.
    /// </summary>
    private string SendCommandToCOM1(string command)
    {
      var transport = new Communication.Transport.SerialTransport("COM1", 115200, System.IO.Ports.Parity.None, 8,
        System.IO.Ports.StopBits.One, true, SerialDriver.VSerialPort);
      try
      {
        if (!transport.Open()) return "Error COM1 opening";
        transport.Send(System.Text.Encoding.ASCII.GetBytes(command + "\n"));
        transport.Close();
        return string.Empty;
      }
      catch (Exception ex)
      {
        return ex.Message;
      }
    }

    private async Task<OperationResult> SaveAccelCalibrate(IGnssViewModel model)
    {
      model.StartAction(ReceiverAction.CalibStart);
      var error = await CalibAccel.SaveCalibrate();
      return model.GetActionResult(error);
    }

    /// <summary>
    /// Sends the levels offset calibration command; any receiver error is replaced by the localized
    /// too-much-slope message.
    /// </summary>
    private async Task<OperationResult> LevelsAccelSet(IGnssViewModel model)
    {
      model.StartAction(ReceiverAction.CalibStart);
      var error = await model.SendCommands(new[] { GreisParamUtilities.OffsetsLevelsCalib });
      if (!String.IsNullOrEmpty(error))
        error = LocalResources.Properties.Resources.ToMuchSlopeString;
      return model.GetActionResult(error);
    }

    private async Task<OperationResult> CancelAccelCalibrate(IGnssViewModel model)
    {
      model.StartAction(ReceiverAction.CalibCompassInit);
      var error = await CalibAccel.CancelCalibrate();
      return model.GetActionResult(error);
    }

    /// <summary>
    /// Init, refresh, start, then a second refresh that runs whatever the outcome, so the displayed
    /// baseline state matches the receiver after both success and failure.
    /// </summary>
    private async Task<OperationResult> CalibrateBl(IGnssViewModel model)
    {
      model.StartAction(ReceiverAction.BlCalibInit);
      var error = await CalibBl.InitCalibrate();
      var res = model.GetActionResult(error);
      if (res == OperationResult.Success)
      {
        await RefreshBl(model);
        var err = await CalibBl.StartCalibrate();
        res = model.GetActionResult(err);
      }
      await RefreshBl(model);
      return res;
    }

    private async Task<OperationResult> CancelBlCalibrate(IGnssViewModel model)
    {
      model.StartAction(ReceiverAction.CalibCancel);
      var error = await CalibBl.CancelCalibrate();
      return model.GetActionResult(error);
    }

    /// <summary>
    /// Order matters. The sensor states are read before the processes are made from them, the
    /// processes need their receiver before the baseline tune epochs are read, and the compass
    /// driver starts before live updates.
    /// </summary>
    private async Task Load(IGnssViewModel model)
    {
      if (model == null)
        throw new ArgumentNullException("model");
      compass.SetImage(ConvertModelToImage(model.Model, "compass"));
      await model.CompassUpdate();
      await model.LevelsUpdate();
      await model.GyroUpdate();
      await model.ImuUpdate();
      // Runs after the sensor updates because InitCaliProcess copies values from the Compass and
      // Gyro states.
      InitCaliProcess(model);
      if (model.HasBl)
      {
        await RefreshBl(model);
        await CalibBl.GetTuneEpochs();
      }
      await StartCompassDriver(model);
      StartUpdate(model);
    }

    /// <summary>
    /// Throws when there is no model or it has no receiver; otherwise it stops polling and then the
    /// compass driver.
    /// </summary>
    private async Task Unload(IGnssViewModel model)
    {
      if (model == null || model.RcModel == null)
        throw new ArgumentNullException("model");
      StopUpdate(model);
      await StopCompassDriver(model);
    }

    private async Task StartCompassDriver(IGnssViewModel model)
    {
      model.StartAction(ReceiverAction.StartCompassDriver);
      var error = await ((CalibCompassProcess)CalibCompass).StartDriver();
      if (!string.IsNullOrEmpty(error))
      {
        model.FinishError(error.Trim());
        return;
      }
      model.FinishAction(OperationResult.Success);
    }

    private async Task StopCompassDriver(IGnssViewModel model)
    {
      model.StartAction(ReceiverAction.StopCompassDriver);
      var error = await ((CalibCompassProcess)CalibCompass).StopDriver();
      if (!string.IsNullOrEmpty(error))
      {
        model.FinishError(error.Trim());
        return;
      }
      model.FinishAction(OperationResult.Success);
    }

    /// <summary>
    /// Gives each process the model's receiver cast to GnssReceiver; a receiver of another type
    /// leaves it null.
    /// </summary>
    private void InitCaliProcess(IGnssViewModel model)
    {
      CalibCompass.Receiver = model.RcModel as GnssReceiver;
      if (model.Compass != null)
        ((CalibCompassProcess)CalibCompass).VarnB = model.Compass.VarnB;

      CalibAccel.Receiver = model.RcModel as GnssReceiver;
      // The gyro process gets its receiver, its W value and the link to the accelerometer process
      // only when the model has a gyro state.
      if (model.Gyro != null)
      {
        CalibGyro.Receiver = model.RcModel as GnssReceiver;
        ((CalibGyroProcess)CalibGyro).W = model.Gyro.W;
        ((CalibGyroProcess)CalibGyro).SetAccelProcess((CalibAccelProcess)CalibAccel);
      }
      CalibImu.Receiver = model.RcModel as GnssReceiver;
      // Receivers with a baseline use the IMU-capable baseline process, replacing the selector's
      // current one.
      if (model.HasBl)
        CalibBlSelector.CalibBl = new CalibBlImuProcess { Receiver = model.RcModel as GnssReceiver };
    }

    /// <summary>
    /// Starts the sensor stream and the polling loop; boards matched by IsCalibBlOnly get neither.
    /// </summary>
    private async Task StartUpdate(IGnssViewModel model, int delay = 3000)
    {
      if (IsCalibBlOnly)
        return;
      await model.CompassLevelsUpdate();
      // Baseline receivers stream the orientation epoch, dual-antenna receivers the dual compass
      // epoch, and all others the plain compass epoch.
      var epoch = model.HasBl
        ? GreisParamUtilities.OrientDmiEpoch
        : model.IsDuo ? GreisParamUtilities.DuoCompassEpoch : GreisParamUtilities.CompassEpoch;
      await model.StartNonEpochStream(new[] { epoch }, 0);
      // Not awaited: the loop runs on until cancelled, and this method completes once the loop
      // reaches its first delay.
      StartUpdateParams(model, delay);
    }

    /// <summary>
    /// Polling loop. Each pass waits the delay (3000 ms by default), skips the pass while the
    /// control is hidden or the model is disconnected, then refreshes compass and levels data and
    /// checks that the calibration stream is alive.
    /// </summary>
    private async Task StartUpdateParams(IGnssViewModel model, int delay = 3000)
    {
      // Each run creates a fresh source in the shared field, so StopUpdate cancels the most
      // recently started loop, and the source is disposed when the loop ends.
      using (_concelationTokenCompassUpdate = new CancellationTokenSource())
      {
        while (true)
        {
          try
          {
            _concelationTokenCompassUpdate.Token.ThrowIfCancellationRequested();
            if (_concelationTokenCompassUpdate.IsCancellationRequested)
              break;
            // Cancellation during the wait raises TaskCanceledException, which ends the loop; any
            // other exception ends it too.
            await Task.Delay(delay, _concelationTokenCompassUpdate.Token);
          }
          catch (TaskCanceledException)
          {
            break;
          }
          catch (Exception)
          {
            break;
          }
          if (!IsVisible || !model.Connected)
            continue;
          await model.CompassLevelsUpdate();
          if (model.HasCompass)
          {
            // When the compass stream check returns false, the compass driver is started again.
            if (!await model.CheckCalibStream(GreisParamUtilities.CompassEpoch, GreisParamUtilities.DmCompassEpoch))
              await StartCompassDriver(model);
          }
          else if (model.HasBl)
          {
            await model.CheckCalibStream(GreisParamUtilities.OrientDmiEpoch, GreisParamUtilities.DmOrientDmiEpoch);
          }
        }
      }
    }

    /// <summary>
    /// Does nothing before a loop has been started. Otherwise it cancels the loop's source and
    /// stops the stream epoch chosen by whether the receiver has a baseline.
    /// </summary>
    private void StopUpdate(IGnssViewModel model)
    {
      if (_concelationTokenCompassUpdate == null) return;
      _concelationTokenCompassUpdate.CancelToken();
      var epoch = model.HasBl ? GreisParamUtilities.DmOrientDmiEpoch : GreisParamUtilities.DmCompassEpoch;
      model.StopNonEpochStream(new[] { epoch });
    }


    /// <summary>
    /// Builds a pack URI for a model-specific compass image. The first entry of
    /// CompassCalibImage.List that the trimmed, lower-cased model name starts with gives the file
    /// name. Example: entry "abc", model " ABC-2 " and parameter "compass" give
    /// ".../Images/Compass/abc_compass.png". With no match, a null argument or an exception, the
    /// default arrow image is returned.
    /// </summary>
    public string ConvertModelToImage(string model, string parameter)
    {
      const string path = @"pack://application:,,,/ReceiverControls;component/" + @"Images/Compass/";
      const string DefaultImage = path + "compass_arrow.png";

      if (model == null || parameter == null) return DefaultImage;

      try
      {
        var sLower = model.ToLower().Trim();
        foreach (var mod in CompassCalibImage.List.ToList().Where(s => sLower.StartsWith(s)))
        {
          return path + mod.ToLower() + "_" + parameter.ToString(CultureInfo.InvariantCulture) + ".png";
        }
        return DefaultImage;
      }
      catch (Exception)
      {
        return DefaultImage;
      }
    }

    /// <summary>
    /// When a border becomes enabled, its child button named "startButton" is scrolled into view if
    /// it is not visible.
    /// </summary>
    private void Border_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      var border = sender as FrameworkElement;
      if (border == null || (bool) e.NewValue == false) return;
      var btn = UiHelper.FindChild<Button>(border, "startButton");
      if (btn != null && !btn.IsVisible) btn.BringIntoView();
    }

    /// <summary>
    /// Baseline-only setup: uses the plain baseline process instead of the IMU one and loads its
    /// state and tune epochs, without the sensor loading or compass driver of Load.
    /// </summary>
    private async Task DuoBlInit(IGnssViewModel model)
    {
      CalibBlSelector.CalibBl = new CalibBlProcess { Receiver = model.RcModel as GnssReceiver };
      await RefreshBl(model);
      await CalibBl.GetTuneEpochs();
    }

    #endregion

    #region Handlers

    /// <summary>
    /// Stores the model for Unloaded and adjusts the layout before loading. Load errors are only
    /// logged, so the control stays up with whatever state was reached.
    /// </summary>
    private async void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      var model = DataContext as IGnssViewModel;
      if (model != null)
      {
        try
        {
          _curModel = model;
          // Outside development configuration, the levels panel is hidden and its column
          // collapsed.
          if (!Controllers.Config.Instance.Development)
          {
            levelSP.Visibility = Visibility.Collapsed;
            mainGrid.ColumnDefinitions[0].Width = new GridLength(0);
          }
          // Baseline-only boards collapse columns 4 and 5 and hide the levels info and stream
          // panels.
          if (IsCalibBlOnly)
          {
            mainGrid.ColumnDefinitions[4].Width = new GridLength(0);
            mainGrid.ColumnDefinitions[5].Width = new GridLength(0);
            levelsInfoExp.Visibility = Visibility.Collapsed;
            streamSp.Visibility = Visibility.Collapsed;
            await DuoBlInit(model);
          }
          else
            await Load(model);
        }
        catch (Exception ex)
        {
          Logger.TraceError(ex);
        }
      }
    }

    /// <summary>
    /// Runs Unload on the stored model, which also stops the compass driver for baseline-only
    /// boards.
    /// </summary>
    private async void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
      if (_curModel == null) return;
      await Unload(_curModel);
    }

    #endregion
  }
}
