/*
 * Runs a parameter panel for a connected GNSS receiver, reading, writing and scripting receiver
 * settings through an IGnssViewModel. The constructor binds each routed command found in the
 * control's resources to Execute. Execute checks the model is connected, disables the control,
 * cancels the background refresh and dispatches by key to load, apply, save-to-script,
 * load-from-script or Wi-Fi setup. Its finally block re-enables the control and restarts the
 * read-only refresh. Loading sends print commands for a tab's controls through GetParams and
 * writes each reply back to the control whose key equals the reply's Comment. Saving a script
 * fills a StringBuilder shared by SaveConfig, SaveConfigurationToScript and
 * FinishConfigurationScript, then writes a header followed by that text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using AuxControls;
using C1.WPF;
using Gnss.Greis;
using Controllers;
using Controllers.Receiver;

using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using UserControl = System.Windows.Controls.UserControl;

namespace ReceiverControls
  {
  public partial class Parameters
    {
    /// <summary>
    /// Path picked in the save dialog by SaveConfig; FinishConfigurationScript writes the finished
    /// script there.
    /// </summary>
    private string _configurationScriptFile;
    /// <summary>
    /// Script body for the current save; SaveConfig creates it anew, SaveConfigurationToScript
    /// appends one section per tab and FinishConfigurationScript appends the tail and writes it
    /// out.
    /// </summary>
    private StringBuilder _configurationString;
    /// <summary>
    /// Cancellation sources of refreshes started by StartRefresh; CancelRefresh empties the queue
    /// and cancels each source that is still live.
    /// </summary>
    private Queue<CancellationTokenSource> _tokens = new Queue<CancellationTokenSource>();

    /// <summary>
    /// Header template, read relative to the application's base directory, whose " BOARD " text is
    /// replaced by the board version when a script is written.
    /// </summary>
    private string _tclHeader
      {
      get;
      set;
      } = @"Resources\ReceiverConfig.tcl";

    #region public 

    /// <summary>
    /// Progress and result of the current parameter action: Execute starts and finishes actions on
    /// it, and the refresh methods clear it.
    /// </summary>
    public NetInterfaces.IActivityState Status
      {
      get;
      set;
        } = new NetInterfaces.ActivityState( );
      
    /// <summary>
    /// Each RoutedCommand in Resources gets a binding whose handler passes the resource key as text
    /// to Execute, so a key must match one of the switch cases there or the command does nothing.
    /// CanExecute is always true; whether the user can act is governed by IsEnabled instead.
    /// </summary>
    public Parameters( )
      {
      InitializeComponent( );     
      foreach(var key in Resources.Keys)
        {
        if(Resources[key] is RoutedCommand cmd)
          {
          var keyStr = key.ToString( );
          CommandBindings.Add(
             new CommandBinding(
             cmd,
             new ExecutedRoutedEventHandler(async (s, e) => { await Execute(keyStr, e.OriginalSource); }),
             new CanExecuteRoutedEventHandler((s, e) => { e.CanExecute = true; } )));
              }
            }
          }

    internal void SetModel(string model)
      {
      paramsTab.Model = model;
      }

    internal void SetAsiq(string asiq)
      {
      paramsTab.Asiq = asiq;
      }

    private void SetMultiAnt(bool isMultiAnt)
      {
      paramsTab.IsMultiAnt = isMultiAnt;
      }

    private void SetIsLinux(bool isLinux)
      {
      paramsTab.IsLinux = isLinux;
      }

    private void SetIsOem( bool isOem )
    {
      paramsTab.IsOem = isOem;
    }

    /// <summary>
    /// Waits until the panel is visible, checking again every 500 ms, and then runs the Wi-Fi setup
    /// command with this control as the source.
    /// </summary>
    public async Task ExecuteAdHoc( )
      {
      if(IsVisible)
        await Execute("cmdConfIPhone", this);
      else
        {
        await Task.Delay(500);
        await ExecuteAdHoc();
        } 
      }
    #endregion

    #region private 

    #region Events

    /// <summary>
    /// Raised by paramsTab when its parameter set changes; the set from the event arguments is
    /// reloaded through Execute.
    /// </summary>
    private async void ParamSetHandler(object sender, ParametersBuilder.ParamSetChangedArgs e)
      {
      await Execute("cmdRefresh", e.ParamSet);
      }

    /// <summary>
    /// Without a view model, or while disconnected (reported with StartError), it returns before
    /// touching IsEnabled or the refresh. An unknown key returns from inside the try, so the
    /// finally block still re-enables the control and restarts the refresh.
    /// </summary>
    private async Task Execute(string key, object originalSource)
      {
      var model = DataContext as IGnssViewModel;
      if(model == null)
        return;
      if(!model.Connected)
        {
        model.StartError(LocalResources.Properties.Resources.NotConnectionsString);
              return;
              }
      // Disabling the panel blocks a second command, and stopping the background refresh keeps its
      // GetParams calls from interleaving with this command's.
      SetEnable(false);
      CancelRefresh();
      model.ClearAction();
        try
        {         
        NetInterfaces.OperationResult result = NetInterfaces.OperationResult.Ok;
        switch(key)
          {
          case "cmdApply":
            Status.StartAction(NetInterfaces.RcParameterAction.Saving);
            result = await Apply( );
            break;

          case "cmdRefresh":
            Status.StartAction(NetInterfaces.RcParameterAction.Loading);
            // A container arrives as the source from tab selection or ParamSetHandler; any other
            // source, including null, falls back to the selected tab, and nothing is loaded if
            // there is none.
            if(originalSource is ParametersBuilder.IControlContainer)
              {
              var cont = originalSource as ParametersBuilder.IControlContainer;
              result = await Refresh(cont);
              // Values on the Base tab can change others, so after it loads the dependent controls
              // are read again.
              if(cont.Label == "Base")
                {
                await DepentParamsRefresh();
                }               
              }
            else
              {
              var contr = paramsTab.SelectedTabSet;
              if(contr == null)
                break;
              result = await Refresh(contr);
              }
            break;

          case "cmdSaveCOnf":
            Status.StartAction(NetInterfaces.RcParameterAction.SavingConf);
            result = await SaveConfig(model.Id, model.BoardVer);
            break;

          case "cmdLoadConf":
            Status.StartAction(NetInterfaces.RcParameterAction.LoadingConf);
            // After the script runs, the selected tab is reloaded so the panel shows what the
            // receiver now holds.
            var folder = CreateConfDiffDirectory( );
            result = await LoadConfig(model, folder);
            if(paramsTab.SelectedTabSet == null)
              break;
            result = await Refresh(paramsTab.SelectedTabSet);
            break;

          case "cmdConfIPhone":
            Status.StartAction(NetInterfaces.RcParameterAction.SettingWifi);
                  result = await SetWiFiAdHoc(model);
            break;

          default:
            return;
          }
        // A cancelled action ends with FinishCancel instead of a result.
        if(result == NetInterfaces.OperationResult.Cancel)
          {
          Status.FinishCancel( );
          return;
          }
        Status.FinishAction(result);
        }
      catch(Exception ex)
        {
        // The message goes to Status and the exception to the log; the finally block still
        // re-enables the panel.
        Status.FinishError(ex.Message);
        Utilities.Logger.TraceError(ex);
        }
      finally
        {
        SetEnable(true);
        // Not awaited, so Execute completes without waiting for the read-only refresh it starts.
        StartRefresh( );
        }
      }

    /// <summary>
    /// Calls can arrive off the UI thread, for example after LoadConfig's ConfigureAwait(false), so
    /// the change is marshalled through the Dispatcher when needed.
    /// </summary>
    private void SetEnable(bool val)
      {
      if(Thread.CurrentThread != Dispatcher.Thread)
        {
        Dispatcher.Invoke(new Func<bool>(() => IsEnabled = val));
        return;
        }
      IsEnabled = val;
      }

    /// <summary>
    /// If WLAN is not the selected tab, it is selected and loaded first, and any result other than
    /// Ok aborts with Error.
    /// </summary>
    private async Task<NetInterfaces.OperationResult> SetWiFiAdHoc(IGnssViewModel model)
      {
      if(paramsTab.SelectedTabSet.Label != "WLAN")
        {
        paramsTab.SelectTab("WLAN");
        var result = await Refresh(paramsTab.SelectedTabSet);
        if(result != NetInterfaces.OperationResult.Ok)
          return NetInterfaces.OperationResult.Error;
        }
      var dic = paramsTab.SelectedTabSet.GetControls();
      dic = paramsTab.SelectedTabSet.GetControls();
      // The SSID is quoted and built from the model name and serial, e.g. model "M1" and serial
      // "42" give "WIFI M1 42" inside quotes.
      dic["/par/net/wlan/ap/ssid"].Value = "\"WIFI " + model.Model + " " + model.Serial + "\"";
      dic["/par/net/wlan/ap/id"].Value = "\"00:00:00:00:00:00\"";
      dic["/par/net/dhcp/server/mode"].Value = "on";
      dic["/par/net/dhcp/client/mode"].Value = "off";
      dic["/par/net/wlan/ap/mode"].Value = "wpa";
      dic["/par/net/wlan/ip/addr"].Value = "192.168.0.1";
      dic["/par/net/wlan/ip/gw"].Value = "192.168.0.1";
      dic["/par/net/wlan/ip/mask"].Value = "255.255.255.192";
      dic["/par/net/wlan/mode"].Value = "adhoc";
      // The password comes from the application configuration and is wrapped in quotes like the
      // other text values.
      dic["/par/net/passwd"].Value = "\"" + Config.Instance.WlanPassword + "\"";
      dic["/par/dev/tcp/a/imode"].Value = "cmd";
      dic["/par/dev/tcp/b/imode"].Value = "cmd";
      // When the assignments leave no edited controls, the receiver already holds these settings;
      // the user is told so and nothing is sent.
      if(paramsTab.SelectedTabSet.GetEditedControls().Count == 0)
        {
       UIUtilities.ShowInfoMessageBox(LocalResources.Properties.Resources.WlanString);
        return NetInterfaces.OperationResult.Ok;        
        }
      // Declining reloads the tab to discard the assigned values; accepting applies them. Each
      // nested Execute runs its own disable, re-enable and refresh cycle.
      if( UIUtilities.ShowConfirmationMessageBox(LocalResources.Properties.Resources.WlanApplyString) == MessageBoxResult.No)
        {
        await Execute("cmdRefresh", null);
        return NetInterfaces.OperationResult.Cancel;
        }
      await Execute("cmdApply", null);
      return NetInterfaces.OperationResult.Ok;
      }

    private string CreateConfDiffDirectory( )
      {
      // The folder for diff scripts sits under the roaming application data folder;
      // CreateDirectory also creates any missing parent folders.
      var folderToCreate = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"DRAVIRIX NET\ConfDiff");
      if(!Directory.Exists(folderToCreate))
        Directory.CreateDirectory(folderToCreate);
      return folderToCreate;
      }

    /// <summary>
    /// Returns Cancel when the dialog is closed without OK; otherwise the chosen file is first
    /// reduced to a diff against the receiver's current settings.
    /// </summary>
    private async Task<NetInterfaces.OperationResult> LoadConfig(IGnssViewModel model, string folder)
      {
      var fileDiallog = new System.Windows.Forms.OpenFileDialog
        { 
        Filter = "Tcl script|*.tcl" 
        };
      if(fileDiallog.ShowDialog( ) != System.Windows.Forms.DialogResult.OK)
        return NetInterfaces.OperationResult.Cancel;
      var diff = await GetDiff(folder, fileDiallog.FileName);         
      var diffPath = diff;
      // The executer gets the model and the Manual console control.
      var tclExecutor = new ManualConsole.TclExcecuter(model, Manual);
      // The script runs on the thread pool. Because of ConfigureAwait(false), the rest of this
      // method may run off the UI thread. A result of 0 means Ok, 1 means a failure that is also
      // reported on the model with the executer's error (the timeout text for a send timeout),
      // and anything else is Error.
      var result = await Task.Run(( ) => tclExecutor.ExecuteScript(diffPath)).ConfigureAwait(false);
      if(result == 1)
        model.FinishError(string.IsNullOrEmpty(tclExecutor.Error) ? LocalResources.Properties.Resources.OperationTimeoutString : tclExecutor.Error);
      return result == 0 ?
        NetInterfaces.OperationResult.Ok : 
        NetInterfaces.OperationResult.Error;
      }

    /// <summary>
    /// Reads every tab's configuration commands from the receiver and removes each one from the
    /// file's lines. List.Remove drops only the first exact match, so file lines that differ by
    /// whitespace or case stay in the diff.
    /// </summary>
    private async Task<string> GetDiff(string path, string fileName)
      {
      var commands = await GetConfigCommands();
      var fileLines = File.ReadAllLines(fileName).ToList();
      foreach(var c in commands)
        fileLines.Remove(c.Trim());  
      // For a chosen file "base.tcl" the diff is written as "base_diff.tcl" inside the given
      // folder, replacing any earlier file of that name.
      var diffName = Path.GetFileNameWithoutExtension(fileName) + "_diff";      
      path = Path.ChangeExtension(Path.Combine(path, diffName), ".tcl");
      File.WriteAllLines(path, fileLines);
      return path;
      }

    private string GetScriptName(string id)
      {
      // The default name keeps at most the first four characters of the id, e.g. "ABCDEFG" becomes
      // "ABCD", or "ABCD_modems" when modem parameters are shown.
      if(!string.IsNullOrEmpty(id) && id.Length > 4)
        id = id.Substring(0, 4);
      if(paramsTab.ModemParams)
        id += "_modems";
      var d = new System.Windows.Forms.SaveFileDialog
        {
        Filter = LocalResources.Properties.Resources.ScriptFileString,
        Title = LocalResources.Properties.Resources.SaveConfigurationString,
        InitialDirectory = Config.Instance.LastPathLoadedScript,
        AddExtension = true,
        DefaultExt = "tcl",
        FileName = id
        };
      // Cancel yields an empty string, which SaveConfig treats as a cancelled save.
      return d.ShowDialog() == System.Windows.Forms.DialogResult.Cancel ? 
        string.Empty : 
        d.FileName;
      }

    private async Task<NetInterfaces.OperationResult> SaveConfig(string id, string board)
      {
      var controlsContainers = paramsTab.GetAllTabs();
      // Loading every tab below overwrites values and clears edit flags, so unsaved edits are
      // lost; the user must confirm that first.
      if(controlsContainers.Any(s => s.GetEditedControls().Count > 0) &&
        UIUtilities.ShowConfirmationMessageBox(LocalResources.Properties.Resources.DiscardChangesString) == MessageBoxResult.No)
        return NetInterfaces.OperationResult.Cancel;

      _configurationScriptFile = GetScriptName(id);
      if(string.IsNullOrEmpty(_configurationScriptFile))
        return NetInterfaces.OperationResult.Cancel;

      _configurationString = new StringBuilder();
      // LAN and WLAN are left out of the script; GetConfigCommands uses the same filter, so
      // GetDiff compares against the same set of tabs.
      foreach(var set in controlsContainers.Where(s => s.Label != "LAN" && s.Label != "WLAN"))
        {
        Status.ProgressInfo = set.Label + " " + LocalResources.Properties.Resources.SavingString;
        var controlDic = set.GetConfigurationControls();
        await LoadParamsAsync(set, controlDic);        
        var commands = GetConfigurationCommands(controlDic);
        // Tabs with no commands add no section to the script.
        if(commands.Count() > 0)
          {
          SaveConfigurationToScript(commands.ToList(), set.Label);
          }
        }
      FinishConfigurationScript(board);
      return NetInterfaces.OperationResult.Ok;
      }

      /// <summary>
      /// Collects the same per-tab commands as SaveConfig without writing a file; GetDiff uses the
      /// list to drop lines the receiver already matches.
      /// </summary>
      private async Task<IEnumerable<string>> GetConfigCommands()
        {
        var commands = new List<string>();
        var controlsContainers = paramsTab.GetAllTabs();          
        foreach(var set in controlsContainers.Where(s => s.Label != "LAN" && s.Label != "WLAN"))
          {
          Status.ProgressInfo = set.Label + " " + LocalResources.Properties.Resources.SavingString;
          var c = await GetTabConfigCommands(set);
          commands.AddRange(c);
          }
        return commands;
        }

      /// <summary>
      /// Reloads the tab's configuration controls from the receiver first, so the commands reflect
      /// the receiver's values rather than edits in the panel.
      /// </summary>
      private async Task<IEnumerable<string>> GetTabConfigCommands(ParametersBuilder.IControlContainer set)
        {
        var controlDic = set.GetConfigurationControls();
        await LoadParamsAsync(set, controlDic);
        return GetConfigurationCommands(controlDic);
        }

    /// <summary>
    ///   Формирует команды конфигурации для включённых элементов управления, 
    ///   имеющих значение, отличное от null
    /// </summary>
    /// <param name="controlDict"> Коллекция элементов управления </param>
    /// <returns> Команды </returns>
    ///
    /// <exception cref="ArgumentNullException">
    ///    Значение null параметра <paramref name="controlDict" />а является недопустимым
    /// </exception>
    private IEnumerable<string> GetConfigurationCommands(
      Dictionary<string, ParametersBuilder.ControlBase> controlDict)
      {
      // Only controls with a value that are enabled produce commands, and keys containing
      // "/cur/file/" or "/out/dev/" are skipped.
      if(controlDict == null)
        throw new ArgumentNullException("controlDict");
      

      var commands = new List<IGreisCommand>();
      foreach(var p in controlDict)
        {
        var command = p.Key;
        if(p.Value != null &&
            p.Value.Value != null &&
            p.Value.Enabled &&
            !command.StartsWith("/cur/file/") &&
            !command.Contains("/out/dev/"))
          {
          // Stand-alone and "splited_string" controls build their own commands; every other
          // control gives one Sso command built from the trimmed value.
          if(p.Value.IsStandAlone || p.Value.ParType == "splited_string")
            commands.AddRange(p.Value.ApplyConfiguration());
          else
            {
            var customValue = p.Value.Value.Trim();
            // An empty value is written as a pair of quotes so the command still carries an
            // argument.
            if(string.IsNullOrEmpty(p.Value.Value))
              customValue = "\"\"";
            // The path segment "gps" is dropped in these two paths, e.g. ".../ref/pos/gps/x"
            // becomes ".../ref/pos//x"; the original key is still passed as the command's second
            // argument.
            command = command.Replace("ref/pos/gps/", "ref/pos//");
            command = command.Replace("ref/arp/gps/", "ref/arp//");
            commands.Add(new GreisCommand(GreisCommandType.Sso, p.Key, command, customValue, ""));
            }
          }
        }
      // Leading blanks are trimmed and quotes escaped, e.g. value "abc" in quotes becomes \"abc\",
      // because the lines go inside a double-quoted Tcl string. The query is lazy and re-runs each
      // time it is enumerated.
      var cmd = commands.Select(e => e.GetCommand.TrimStart().Replace("\"", "\\\""));
      return cmd;
      }

    /// <summary>
    ///   Добавляет параметры в текст сценария
    /// </summary>
    /// <param name="elements"> Параметры для сохранения </param>
    private void SaveConfigurationToScript(List<string> elements, string label)
      {
      if(elements == null)
        throw new ArgumentNullException("elements");

      if(string.IsNullOrEmpty(label))
        throw new ArgumentNullException("label");

      if(elements.Count() <= 0)
        return;

      // Each section prints a setup message, gathers the commands into a Tcl variable and sends
      // them as one block. Commands are appended back to back, so any line breaks between them
      // come from the command strings.
      _configurationString.AppendLine();
      _configurationString.AppendLine(@"puts ""Setup " + label + @"...""");
      _configurationString.AppendLine(@"set commands """);
      foreach(var node in elements)
        {
        _configurationString.Append(node);
        }
      _configurationString.AppendLine(@"""");
      // Passes the gathered block to sendBlock and prints what it returns.
      _configurationString.AppendLine(@"puts [sendBlock $commands]");
      }

    /// <summary>
    ///     Добавляет текст в конец сценария.
    /// </summary>
    private void FinishConfigurationScript(string board)
      {
      _configurationString.AppendLine();
      _configurationString.AppendLine(@"puts ""Script finished""");
      string fileText;
      // A relative path is resolved against the application's base directory.
      using(var header = new StreamReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _tclHeader)))
        {
        fileText = header.ReadToEnd();
        // Only " BOARD " with a space on each side is replaced, by the board version in quotes,
        // e.g. " BOARD " with "2.1" becomes " "2.1" ".
        fileText = fileText.Replace(" BOARD ", @" """ + board + @""" ");
        header.Close();
        }
      // The header text is written first and the collected sections after it; an existing file at
      // the chosen path is overwritten.
      using(var writer = new StreamWriter(_configurationScriptFile))
        {
        writer.Write(fileText);
        writer.Write(_configurationString.ToString());
        writer.Close();
        }
      }

    /// <summary>
    ///     Обновляет параметры, которые являются "только для чтения"
    /// </summary>
    private async Task ReadOnlyParamsRefresh()
      {
      // Skips the update when the panel is hidden, the receiver is disconnected or updating
      // firmware, no tab is selected, or the tab has not finished a load.
      Status.ClearAction();
      if(!IsVisible)
        return;
      var receiver = DataContext as IGnssViewModel;
      if(receiver == null || !receiver.Connected || receiver.FwUpdating)
        return;

      var paramsSet = paramsTab.SelectedTabSet;
      if(paramsSet == null || !paramsSet.IsLoaded)
        return;
      var controls = paramsSet.GetReadOnlyControls();
      if(controls.Count == 0)
        return;
      Status.StartAction(NetInterfaces.RcParameterAction.Updating);
      try
        {
        // IsLoaded is cleared because LoadParams skips sets that are already loaded.
        paramsSet.IsLoaded = false;
        LoadParams(paramsSet, controls);
        Status.FinishAction(NetInterfaces.OperationResult.Ok);
        // The Ok state stays visible for half a second before the status is cleared.
        await Task.Delay(TimeSpan.FromMilliseconds(500));
        Status.ClearAction();
        }
      catch(TaskCanceledException ex)
        {
        Utilities.Logger.TraceError(ex);
        Status.FinishError(ex.Message);
        }
      }

    /// <summary>
    ///     Обновляет параметры, которые зависят от других параметров
    /// </summary>
    private async Task DepentParamsRefresh()
      {      
      // Unlike ReadOnlyParamsRefresh it does not check visibility or IsLoaded; it clears IsLoaded
      // itself so LoadParams will run.
      Status.ClearAction();
      var paramsSet = paramsTab.SelectedTabSet;
      if(paramsSet == null)
        return;
      var controls = paramsSet.GetDependentControls();
      if(controls.Count == 0)
        return;
      Status.StartAction(NetInterfaces.RcParameterAction.Loading);
      try
        {
        paramsSet.IsLoaded = false;
        await LoadParams(paramsSet, controls);
        Status.FinishAction(NetInterfaces.OperationResult.Ok);
        await Task.Delay(TimeSpan.FromMilliseconds(500));
        Status.ClearAction();
        }
      catch(TaskCanceledException ex)
        {
        Status.FinishError(ex.Message);
        }
      }

    #endregion

    #region helpers

    public void HideIPhoneButton()
      {
      iPoneButton.Visibility = Visibility.Collapsed;
      }

    public bool Expanded
      {
      get;
      set;
      }

    /// <summary>
    /// Follows the selected item down through nested tab containers to the innermost leaf; returns
    /// null when a level has no selection.
    /// </summary>
    private static ParametersBuilder.IControlContainer GetTab(Selector tab)
      {
      if(tab.SelectedItem == null)
        return null;
      var param = (ParametersBuilder.IControlContainer)tab.SelectedItem;
      return !param.IsTabContainer ? param : GetTab((TabControl)param.Content);
      }

    /// <summary>
    /// Flattens nested tab containers into their leaf tabs in display order. An exception is logged
    /// and the tabs collected so far are returned.
    /// </summary>
    public static List<ParametersBuilder.IControlContainer> GetAllTabs(System.Windows.Controls.ItemsControl tab)
      {
      var tabList = new List<ParametersBuilder.IControlContainer>();
      try
        {
        foreach(var controlContainer in tab.Items.OfType<ParametersBuilder.IControlContainer>())
          {
          if(controlContainer.IsTabContainer)          
            tabList.AddRange(GetAllTabs((System.Windows.Controls.ItemsControl)controlContainer.Content));          
          else
            tabList.Add(controlContainer);
          }
        }
      catch(Exception ex)
        {
        Utilities.Logger.TraceError(ex);
        }
      return tabList;
      }

    private async void TabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
      {
      // Ignored while hidden or when nothing was added.
      if(!IsVisible || e.AddedItems.Count == 0)
        return;
      var set = e.AddedItems[0] as ParametersBuilder.IControlContainer;
      if(set == null)
        {
        // The added item may not be a container, as when the event comes from an inner TabControl;
        // the container is then taken from that TabControl's DataContext.
        if(e.OriginalSource is TabControl tabCont)
          {
          set = tabCont.DataContext as ParametersBuilder.IControlContainer;
          }
         else
          return;
        }
      // A null set still reaches Execute, which then falls back to the selected tab.
      await Execute("cmdRefresh", set);
      }

    public async Task<NetInterfaces.OperationResult> Refresh(ParametersBuilder.IControlContainer set)
      {
      // Null gives Error, and a set without Items gives None without contacting the receiver.
      if(set == null)
        return NetInterfaces.OperationResult.Error;
      if(set.Items == null)
        return NetInterfaces.OperationResult.None;
      // Cleared so LoadParams does not skip a set that was loaded before.
      set.IsLoaded = false;
      await LoadParams(set, set.GetControls());
      var subTabList = set.Items.OfType<ParametersBuilder.IControlContainer>().Where(item => item.IsTabContainer && !item.IsLoaded);
      if(subTabList != null && subTabList.Count() > 0)
        {
        foreach(var si in subTabList)
          await LoadParams(si, si.GetControls());
        }

      return NetInterfaces.OperationResult.Ok;
      }

    private async Task<NetInterfaces.OperationResult> Apply()
      {
      // IsLoaded is cleared first because SaveParams refuses a set marked as loaded.
      var paramSet = paramsTab.SelectedTabSet;
      if(paramSet == null)
        return NetInterfaces.OperationResult.Error;
      paramSet.IsLoaded = false;
      var res = await SaveParams(paramSet);   
      return res;
      }

    private async Task<NetInterfaces.OperationResult> SaveParams(ParametersBuilder.IControlContainer paramsSet)
      {
      // Tab containers, loaded sets and a disconnected receiver give Error. With no edited
      // controls nothing is sent and the result is Ok.
      if(paramsSet.IsTabContainer || paramsSet.IsLoaded)
        return NetInterfaces.OperationResult.Error;
      var model = DataContext as IGnssViewModel;
      if(model == null || !model.Connected)
        return NetInterfaces.OperationResult.Error;
      var controls = paramsSet.GetEditedControls();
      var savePacket = GetSavePacket(controls);
      if(savePacket.Count > 0)
        {
        var reply = await model.GetParams(savePacket.ToArray());
        // Parsed in save mode, so the edited values stay and only the edit flags and errors are
        // updated.
        ParseParams(true, controls, reply);
        paramsSet.IsLoaded = true;
        if(controls.Values.Any(c => !string.IsNullOrEmpty(c.Error)))
          {
          // Each failed control is listed as "name - error", one per line, in a single error box.
          var unappliedParams = string.Join(Environment.NewLine, controls.Values.Where(c => !string.IsNullOrEmpty(c.Error)).Select(c=>string.Format("{0} - {1}", c.Name, c.Error)));                      
          UIUtilities.ShowErrorMessageBox(string.Format(LocalResources.Properties.Resources.ParNotApplyString, Environment.NewLine + unappliedParams));
          }
        // The first edited control needing a reset leads to a reset prompt; otherwise dependent
        // and read-only values are read again.
        var resetProvider = controls.FirstOrDefault(c => c.Value.ResetRequired);
        if(resetProvider.Value != null)
          {
          await ResetReceiver(resetProvider.Value.Name);
          }
        else
          {
          await DepentParamsRefresh();
          await ReadOnlyParamsRefresh();
          }        
        }
      return NetInterfaces.OperationResult.Ok;
      }

    /// <summary>
    /// Returns quietly when disconnected, and logs exceptions without rethrowing, so callers cannot
    /// tell a failed load from a completed one.
    /// </summary>
    private async Task LoadParamsAsync(ParametersBuilder.IControlContainer paramsSet, IDictionary<string, ParametersBuilder.ControlBase> controls)
      {
      var receiver = DataContext as IGnssViewModel;
      if(receiver == null || !receiver.Connected)
        return;
      var searchList = GetLoadPacket(controls);
      try
        {
        if(searchList.Count > 0)
          {
          var reply = await receiver.GetParams(searchList.ToArray());
          ParseParams(false, controls, reply);
          // Only marked loaded when at least one print command was sent; a set made only of hidden
          // or stand-alone controls stays unloaded.
          paramsSet.IsLoaded = true;
          LoadObsoleteParams(paramsSet, controls);
          }
        }
      catch(Exception ex)
        {
        Utilities.Logger.TraceError(ex);
        }
      }

    /// <summary>
    /// Controls whose key matches no reply's Comment are queried again, keyed by control Name.
    /// </summary>
    private async Task LoadFailedParams(ParametersBuilder.IControlContainer paramsSet, IDictionary<string, ParametersBuilder.ControlBase> controls, IGreisReply[] reply)
      {
      var failedReplies =
                from c in controls
                where !reply.Any(r => r.Comment == c.Key)
                select c;
      if(failedReplies.Count() > 0)
        {
        foreach(var control in failedReplies)
          {
          System.Diagnostics.Debug.Print("Fail: " + control.Value.Description);
          }
        var dict = failedReplies.ToDictionary(controlBase => controlBase.Value.Name,
                                              controlBase => controlBase.Value);

        await LoadParamsAsync(paramsSet, dict);
        }
      }

    private void LoadObsoleteParams(ParametersBuilder.IControlContainer paramsSet, IDictionary<string, ParametersBuilder.ControlBase> controls)
      {
      // Controls flagged UseObsolete are read again in a second query keyed by Name. ToDictionary
      // throws if two of them share a Name.
      var obsoleteControls = controls.Where(c => c.Value.UseObsolete);
      if(obsoleteControls.Count() > 0)
        {
        var dict = obsoleteControls.ToDictionary(controlBase => controlBase.Value.Name,
                                                        controlBase => controlBase.Value);
        var res = LoadParamsAsync(paramsSet, dict);
        }
      }

    /// <summary>
    /// One edited control may yield several save commands.
    /// </summary>
    private List<IGreisCommand> GetSavePacket(Dictionary<string, ParametersBuilder.ControlBase> controls)
      {
      var savePacket = new List<IGreisCommand>();
      foreach(var c in controls)
        {
        savePacket.AddRange(c.Value.GetSaveCommand());
        }
      return savePacket;
      }

    private async Task LoadParams(ParametersBuilder.IControlContainer paramsSet, Dictionary<string, ParametersBuilder.ControlBase> controls)
      {
      // Containers and sets already loaded are skipped; a copy of the dictionary is passed on.
      if(paramsSet.IsTabContainer || paramsSet.IsLoaded)
        return;
      var dict = controls.ToDictionary(controlBase => controlBase.Key,
                                        controlBase => controlBase.Value);
      await LoadParamsAsync(paramsSet, dict);
      }

    private List<IGreisCommand> GetLoadPacket(IDictionary<string, ParametersBuilder.ControlBase> controls)
      {
      var searchList = new List<IGreisCommand>();
      // Stand-alone controls are never queried here.
      foreach(var c in controls.Where(control => !control.Value.IsStandAlone))
        {
        switch(c.Value.Access)
          {
          case ParametersBuilder.Access.Hidden:
            // Hidden values are not read from the receiver; the control shows a mask and is marked
            // unchanged, so it never counts as an edit.
            c.Value.Value = "********";
            c.Value.IsChanged = false;
            break;
          default:
            searchList.Add(c.Value.GetPrintCommand());
            break;
          }
        }
      return searchList;
      }
  
    /// <summary>
    /// Replies are matched to controls by their Comment; replies with no matching key are ignored
    /// and controls without a reply keep their state. An exception is logged and stops the
    /// remaining replies.
    /// </summary>
    private void ParseParams(bool save, IDictionary<string, ParametersBuilder.ControlBase> controls, IGreisReply[] reply)
      {
      try
        {
        foreach(var r in reply)
          {
          ParametersBuilder.ControlBase control;
          if(!controls.TryGetValue(r.Comment, out control))
            continue;
          control.Enabled = true;
          if(!r.Ok) // Результат не ок
            {
            // This reply disables the control: an unedited one is blanked without an error, while
            // an edited one keeps the user's value and shows an error.
            if(r.Raw.IndexOf("{2,,wrong 1st parameter}", StringComparison.Ordinal) > -1)
              {              
              control.Enabled = false;
              if(!control.IsChanged)
                {               
                control.Error = string.Empty;
                control.Value = string.Empty;
                control.IsChanged = false;
                }
              else
                {
                control.Error = "2,,wrong 1st parameter. Parameter is readonly for the model. Please refresh.";
                }

              }
            else
              control.Error = r.Reply.Trim();
            continue;
            }
          // Результат Ок
          if(!save)
            control.Value = r.Reply.Trim();
          control.IsChanged = false;
          control.Error = "";
          }
        }
      catch(Exception ex)
        {
        Utilities.Logger.TraceError(ex);
        }
      }

    /// <summary>
    /// Marks every set as unloaded, descending into nested containers, so the next refresh reads
    /// them again.
    /// </summary>
    private void ClearParams(System.Windows.Controls.ItemsControl control)
      {
      foreach(var paramsTab in control.Items.Cast<ParametersBuilder.IControlContainer>().Where(paramsTab => paramsTab != null))
        {
        paramsTab.IsLoaded = false;
        if(paramsTab.IsTabContainer)
          ClearParams(paramsTab.Content as TabControl);
        }
      }
    #endregion

    #endregion

    #region protected 

    /// <summary>
    /// Model details are passed to paramsTab before the first refresh so the tabs match the
    /// receiver. The refresh is not awaited, and both subscriptions are removed in UnloadedHandler.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
      {
      var model = DataContext as IGnssViewModel;
      if(model == null)
        return;
      SetModel(model.Model);
      SetAsiq(model.Asiq);
      SetMultiAnt( model.IsMultiAnt);
      SetBltPorts(model.RcModel.SpecificModel.Properties.BltPorts);
      SetIsLinux(model.IsLinux);
      SetIsOem(model.IsOem);

      paramsTab.OnParamSetChangedEvent += ParamSetHandler;
      

      if(paramsTab.SelectedTabSet != null)      
        Execute("cmdRefresh", paramsTab.SelectedTabSet);
      model.PropertyChanged += Model_PropertyChanged;
      }

    /// <summary>
    /// Reloads the selected tab when the Connected property changes to connected, unless the panel
    /// is hidden or firmware is updating.
    /// </summary>
    private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
      if(!IsVisible) return;

     
      if(e.PropertyName != "Connected") return;
      var model = DataContext as IGnssViewModel;
      if(model == null || !model.Connected || model.FwUpdating)
        return;

      if(paramsTab.SelectedTabSet != null)
        Execute("cmdRefresh", paramsTab.SelectedTabSet);
      }

    private void UnloadedHandler(object sender, RoutedEventArgs e)
      {
      CancelRefresh();
      paramsTab.OnParamSetChangedEvent -= ParamSetHandler;
      var model = DataContext as IGnssViewModel;
      if(model != null)
        {
        model.PropertyChanged -= Model_PropertyChanged;
        }
      }

    /// <summary>
    /// Empties the queue, so each source is cancelled at most once.
    /// </summary>
    public void CancelRefresh()
      {
      while(_tokens.Count > 0)
        {
        var token = _tokens.Dequeue();
        try
          {
          if(!token.IsCancellationRequested)
            {
            if(token.Token.CanBeCanceled)
              token.Cancel();
            }
          }
        catch(ObjectDisposedException)
          {
          // The refresh already ended and released its source.
          }
        }
      }

    /// <summary>
    /// Cancels any earlier refresh so only one runs at a time. The source is disposed when the call
    /// ends, but it may still be in the queue until the next CancelRefresh.
    /// </summary>
    public async Task StartRefresh()
      {
      CancelRefresh();
      using(var token = new CancellationTokenSource())
        {
        _tokens.Enqueue(token);
        try
          {
          await Utilities.TaskUtilities.Run(new Action(async () => {
            await ReadOnlyParamsRefresh();
            }), 
            TimeSpan.FromSeconds(5),
            token.Token);
          }
        catch(TaskCanceledException ex)
          {
          Utilities.Logger.TraceError(ex);
          }
        catch(Exception ex)
          {
          Utilities.Logger.TraceError(ex);
          }
        }
      }

    private void TextBlockMouseMove(object sender, MouseEventArgs e)
      {
      var block = sender as TextBlock;
      if(block == null) return;
      // The tooltip repeats the block's current text on each mouse move.
      block.ToolTip = block.Text;
      }

    /// <summary>
    /// The prompt depends on the parameter path: "asic/frq" gives the frequency message, "/par/blt"
    /// the BLT message, anything else the general one. Only Yes resets the receiver.
    /// </summary>
    private async Task ResetReceiver(string param)
      {
      object sourc = DataContext;
      IGnssViewModel model = sourc as IGnssViewModel;
      if(model == null)
        return;
      string msg;
      if(param.Contains("asic/frq"))
        msg = LocalResources.Properties.Resources.AsicFrequencyChangeString;
      else
        if(param.Contains("/par/blt"))
        msg = LocalResources.Properties.Resources.BltChangeString;
      else
        msg = LocalResources.Properties.Resources.ParamChangeString;
      if(UIUtilities.ShowConfirmationMessageBox(msg, LocalResources.Properties.Resources.ActionQuestionString) != MessageBoxResult.Yes)
        return;
      
      model.StartAction(NetInterfaces.ReceiverAction.Reseting);
      var result = await model.ResetReceiver();
      // An empty reply from ResetReceiver means success; any other text is reported as the error.
      if(string.IsNullOrEmpty(result)) 
        {
        model.FinishAction(NetInterfaces.OperationResult.Ok);
        }
      else
        {
        model.FinishError(result);
        }
      }

    private void PushActionSelectionChanged(object sender, RoutedEventArgs e)
      {
      var comboBox = sender as System.Windows.Controls.ComboBox;
      if(comboBox == null)
        return;
      // When the owning control's value is "on", its sibling elements in the enclosing StackPanel
      // are disabled; any other value enables them.
      var cb = AuxControls.UiHelper.FindVisualParent<ParametersBuilder.ControlBase>(comboBox);
      var container = AuxControls.UiHelper.FindVisualParent<StackPanel>(comboBox).Children.Cast<UIElement>().Where(child => child != cb);
      foreach(var elem in container)
        {
        elem.IsEnabled = cb.Value != "on";        
        }
      }


    private void Manual_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
      }

    private void SetBltPorts(System.Collections.Generic.List<string> bltPorts)
      {
      paramsTab.BltPorts = bltPorts;
      }

    #endregion
    }
  }
