/*
 * Drives a real-time logging session from a WPF view. Routed commands found in the control's
 * resources are bound to Execute, which runs StartRt or StopRt and reports the outcome to the view
 * model. StartRt locks a real-time channel for the chosen session and job, subscribes this control
 * as observer of the returned logger, and awaits both logger tasks before stopping. Lines pushed
 * through OnNext are marshalled to the UI thread and appended to one paragraph capped at 300
 * inlines, and optionally appended to the log file. OnError and OnCompleted also end in StopRt,
 * which disposes the subscription held in _disp and releases the channel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using AuxControls;
using Controllers;
using Controllers.Receiver;
using C1.WPF;
using Gnss;
using LocalResources;
using NetInterfaces;

namespace ReceiverControls
{
    public partial class RTLoggerControl : INotifyPropertyChanged, IObserver<string>
    {
        private string _selected;
        /// <summary>
        /// The only paragraph that statistic lines go into; the constructor adds it to the rich
        /// text box document, so ClearStatistic and the 300-inline cap work on it directly.
        /// </summary>
        private Paragraph _paragraph = new Paragraph();
        /// <summary>
        /// Subscription created in StartRt and disposed in StopRt.
        /// </summary>
        private IDisposable _disp;
        /// <summary>
        /// Period handed to StartRinexConvert, here five seconds.
        /// </summary>
        private TimeSpan _period = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Default log file is stat.txt inside the directory last stored in the config, read once
        /// when the instance is built.
        /// </summary>
        private string _logPath = Path.Combine(Config.Instance.LastStatisticFile, "stat.txt");


        public RTLoggerControl()
        {
            InitializeComponent();
            
            // Every resource that is a RoutedCommand gets a binding that is always enabled; the
            // resource key's string picks the branch in Execute.
            foreach (Object key in this.Resources.Keys)
            {
                if (this.Resources[key] is RoutedCommand command)
                {
                    // Taken inside the loop so each handler keeps its own key.
                    string keyStr = key.ToString();
                    this.CommandBindings.Add(
                        new CommandBinding(command,
                            async (s, e) =>
                            {
                                await Execute(keyStr, e);
                            },
                            (s, e) => { e.CanExecute = true; }));
                }
            }
            RichStatisticOut.Document.Blocks.Add(_paragraph);
        }

        /// <summary>
        /// Does nothing unless DataContext is an IGnssViewModel; a Cancelled result ends with
        /// FinishCancel, any other result with FinishAction, and any exception with FinishError
        /// plus a trace.
        /// </summary>
        private async Task Execute(string key, ExecutedRoutedEventArgs e)
        {
            if (!(DataContext is IGnssViewModel model))
            {
                return;
            }

            model.ClearAction();
            OperationResult result = OperationResult.Ok;
            try
            {
                switch (key)
                {
                    case nameof(JobResources.cmdStart):
                        result = await StartRt(model, e);
                        break;
                    case nameof(JobResources.cmdStop):
                        result = StopRt(model);
                        break;
                    // Unknown keys return after ClearAction without any Finish call.
                    default: return;
                }

                if (result == OperationResult.Cancelled)
                {
                    model.FinishCancel();
                    return;
                }

                model.FinishAction(result);
            }
            catch (Exception ex)
            {
                model.FinishError(ex.Message);
                Utilities.Logger.TraceError(ex);
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Columns

        public bool BrowseAvailable { get; private set; }

        public string LogPath
        {
            get { return _logPath; }
            // If the directory can't be taken from the path, the error is only logged; the path is
            // still stored and the change raised.
            set
            {
                _logPath = value;
                if (!string.IsNullOrEmpty(value))
                {
                    try
                    {
                        Config.Instance.LastStatisticFile = Path.GetDirectoryName(_logPath);
                    }
                    catch (Exception e)
                    {
                        Utilities.Logger.TraceError(e);
                    }
                }
                RaisePropertyChanged(nameof(LogPath));
            }
        }

        public bool IsStatisticSave { get; set; }

        #endregion

        /// <summary>
        /// Suggested file name for the save dialog, for example Id "AB12345" gives
        /// "RealTimeLogging_AB12"; an Id shorter than four characters gives "RealTimeLogging_", and
        /// a DataContext that is not a GnssViewModel gives an empty string.
        /// </summary>
        private string ReceiverId
        {
            get
            {
                if (!(DataContext is GnssViewModel model))
                {
                    return string.Empty;
                }

                string idPrefix = "";
                if (model.Id.Length >= 4)
                {
                    idPrefix = model.Id.Substring(0, 4);
                }
                return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    "RealTimeLogging_{0}", idPrefix);
            }
        }


        private void CheckConnectionProperty(object sender, PropertyChangedEventArgs e)
        {

        }

        private void SetConnections()
        {

        }

        private void CheckProperty(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IGnssViewModel.Statistic))
            {
                Dispatcher.Invoke(() => { });
            }
        }

        /// <summary>
        /// Returns Error when the command parameter is not a SessionInfo, the job has no path, or
        /// no logger is returned; earlier output is cleared before validation runs.
        /// </summary>
        private async Task<OperationResult> StartRt(IGnssViewModel model, ExecutedRoutedEventArgs e)
        {
            Utilities.Logger.TraceInfo("StartRt");
            var sn = e.Parameter as SessionInfo;
            if (sn == null)
            {
                return OperationResult.Error;
            }
            var job = jobControl.DataContext as ScheduleJob;
            ClearStatistic();
            finStat.Text = string.Empty;
            if (!ValidateJob(job))
            {
                return OperationResult.Error;
            }

            RealTimeLogger logger = await model.LockRealTimeChannel(sn, job);
            RealTimeLogger rtLogger = logger;
            if (rtLogger == null)
            {
                return OperationResult.Error;
            }
            // Subscribing before the work begins lets OnNext receive lines produced while it runs.
            _disp = rtLogger.Subscribe(this);
            // Start is wrapped in Task.Run so it does not run on the UI thread; both tasks must
            // finish before the final count is written.
            List<Task> work = new List<Task>
            {
                Task.Run(() =>
                {
                    rtLogger.Start();
                }),
                rtLogger.StartRinexConvert(_period)
            };
            await Task.WhenAll(work);
            // A negative counter is shown as 0, so -1 becomes 0.
            int count = rtLogger.Counter >= 0 ? rtLogger.Counter : 0;
            finStat.Text = rtLogger.Status + ". " + count.ToString() + " " + LocalResources.Properties.Resources.LoggedCountString;
            // StopRt then disposes the subscription and releases the channel; if the model still
            // exposes RTLogger it replaces this text with the Finished line.
            StopRt(model);
            return OperationResult.Ok;
        }

        /// <summary>
        /// Reached from the stop command, the end of StartRt, OnCompleted, and OnError through
        /// Execute; it always returns Ok.
        /// </summary>
        private OperationResult StopRt(IGnssViewModel model)
        {
            if (model.RTLogger != null)
            {
                finStat.Text = LocalResources.Properties.Resources.Finished + ". " + model.RTLogger.Counter.ToString() + " " + LocalResources.Properties.Resources.LoggedCountString;
            }
            _disp?.Dispose();
            model.ReleaseRealTimeChannel();
            return OperationResult.Ok;
        }


        /// <summary>
        /// Only the job's Path is checked; an empty one shows an error box.
        /// </summary>
        private static bool ValidateJob(ScheduleJob job)
        {
            if (string.IsNullOrEmpty(job.Path))
            {
                UIUtilities.ShowErrorMessageBox(LocalResources.Properties.Resources.RTStatisticPath);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Cancelling leaves LogPath as it was; OK goes through the setter, which also stores the
        /// chosen directory in the config.
        /// </summary>
        private void BrowseClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog
            {
                Filter = LocalResources.Properties.Resources.TextFileString,
                Title = LocalResources.Properties.Resources.SavingFileReportString,
                InitialDirectory = Config.Instance.LastStatisticFile,
                FileName = ReceiverId
            };
            System.Windows.Forms.DialogResult result = saveFileDialog1.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            LogPath = saveFileDialog1.FileName;
        }
        /// <summary>
        /// Opens the file in append mode on every call and writes one line, so earlier runs are
        /// kept.
        /// </summary>
        private void SaveStatistic(string stat)
        {
            if (string.IsNullOrEmpty(LogPath))
            {
                return;
            }
            using (TextWriter writer = new StreamWriter(LogPath, true))
            {
                writer.WriteLine(stat);
                writer.Flush();
            }
        }

        /// <summary>
        /// Runs on the UI thread through OnNext. Once a line pushes the count to 301, the oldest
        /// inline is removed, so at most 300 stay. A failed add is only logged; scrolling and
        /// saving still happen.
        /// </summary>
        private void GetStatistic(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return;
            }
            FlowDocument fd = RichStatisticOut.Document;
            try
            {
                _paragraph.Inlines.Add(data);
            }
            catch (Exception ex)
            {
                Utilities.Logger.TraceError(ex);
            }
            if (_paragraph.Inlines.Count > 300)
            {
                _paragraph.Inlines.Remove(_paragraph.Inlines.FirstInline);
            }
            RichStatisticOut.ScrollToEnd();
            // Each line is written to the file only while IsStatisticSave is set.
            if (IsStatisticSave)
            {
                SaveStatistic(data);
            }

        }

        private void ClearStatistic()
        {
            FlowDocument fd = RichStatisticOut.Document;
            _paragraph.Inlines.Clear();
        }

        /// <summary>
        /// Pressing Enter commits the typed text as LogPath.
        /// </summary>
        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is TextBox textb))
            {
                return;
            }
            if (e.Key == Key.Return)
            {
                LogPath = textb.Text;
            }
        }

        /// <summary>
        /// Dispatcher.Invoke blocks the calling thread until the line has been shown.
        /// </summary>
        public void OnNext(string value)
        {
            Dispatcher.Invoke(()=>GetStatistic(value));
        }

        /// <summary>
        /// Declared async void to fit the observer signature, so every exception is caught and
        /// logged here. The error is reported first, then the stop branch of Execute runs with null
        /// arguments, which that branch never reads, and it calls FinishAction afterwards.
        /// </summary>
        public async void OnError(Exception error)
        {
            try
            {
                await Dispatcher.InvokeAsync(async () =>
                {
                    if (!(DataContext is IGnssViewModel model))
                    {
                        return;
                    }

                    model.FinishError(error.Message);
                    await Execute(nameof(JobResources.cmdStop), null);
                }).Task.Unwrap();
            }
            catch (Exception ex)
            {
                Utilities.Logger.TraceError(ex);
            }
        }

        /// <summary>
        /// Stops directly on the UI thread without Execute, so the view model gets no Finish call.
        /// </summary>
        public void OnCompleted()
        {
            Dispatcher.Invoke(() =>
             {
                 if (DataContext is IGnssViewModel model)
                 {
                     StopRt(model);
                 }
             });
        }

        /// <summary>
        /// Remembers the CurTerm of a selected session; when the selection is not a session, it
        /// reselects an item with the same CurTerm, and the last match in the list wins.
        /// </summary>
        private void chanCombo_SelectedItemChanged(object sender, PropertyChangedEventArgs<object> e)
        {
            if (chanCombo.SelectedItem is SessionInfo)
            {
                _selected = (chanCombo.SelectedItem as SessionInfo).CurTerm;
                return;
            }
            if (chanCombo.Items == null)
            {
                return;
            }
            for (int i = 0; i < chanCombo.Items.Count; i++)
            {
                if (!(chanCombo.Items[i] is SessionInfo)) continue;
                {
                    if ((chanCombo.Items[i] as SessionInfo).CurTerm == _selected)
                    {
                        chanCombo.SelectedIndex = i;
                    }
                }
            }
        }
    }
}
