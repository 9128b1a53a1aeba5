using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AuxControls;
using Controllers.Receiver;
using Gnss;
using NetInterfaces;
using Utilities;

namespace ReceiverControls
{
    /// <summary>
    /// Content of the Files tile: the receiver's file list, refreshed on load and on cmdRefresh;
    /// the selected file is downloaded into a chosen folder or deleted, and log port 'a' records
    /// into a new file of the given name until stopped.
    /// </summary>
    public partial class FileViewControl
    {
        private const char RecordPort = 'a';

        public FileViewControl()
        {
            InitializeComponent();

            foreach (var key in Resources.Keys)
            {
                var command = Resources[key] as RoutedCommand;
                if (command == null)
                    continue;
                var keyStr = key.ToString();
                CommandBindings.Add(new CommandBinding(command,
                    async (s, e) => await Execute(keyStr, e.Parameter), (s, e) => e.CanExecute = true));
            }
        }

        private async Task Execute(string key, object parameter)
        {
            var model = DataContext as IGnssViewModel;
            if (model == null)
                return;
            if (!model.Connected)
            {
                model.StartError(LocalResources.Properties.Resources.NotConnectionsString);
                return;
            }

            var file = parameter as TelnerenFile;
            try
            {
                switch (key)
                {
                    case "cmdRefresh":
                        model.StartAction(ReceiverAction.GetFileList);
                        await model.RefreshFileList();
                        model.FinishAction(OperationResult.Success);
                        break;
                    case "cmdDownload":
                        if (file == null)
                            return;
                        var folder = UIUtilities.GetNewSaveFolderPath(file.Name);
                        if (string.IsNullOrEmpty(folder))
                            return;
                        model.StartAction(ReceiverAction.DownLoadFile);
                        var error = await model.StartDownloadFile(folder, file.Name, null);
                        if (string.IsNullOrEmpty(error)) model.FinishAction(OperationResult.Success);
                        else model.FinishError(error);
                        break;
                    case "cmdDelete":
                        if (file == null || UIUtilities.ShowConfirmationMessageBox(string.Format("Delete {0}?", file.Name)) != MessageBoxResult.Yes)
                            return;
                        model.FinishAction(await model.DeleteFile(file.Name) ? OperationResult.Success : OperationResult.Error);
                        break;
                    case "cmdStartRecord":
                        var name = parameter as string;
                        if (string.IsNullOrWhiteSpace(name))
                            return;
                        var reply = await model.CreateFile(name.Trim(), RecordPort);
                        if (string.IsNullOrEmpty(reply))
                            reply = await model.StartFile(RecordPort, 1);
                        model.FinishAction(model.GetActionResult(reply));
                        await model.RefreshFileList();
                        break;
                    case "cmdStopRecord":
                        model.FinishAction(model.GetActionResult(await model.StoptFile(RecordPort)));
                        await model.RefreshFileList();
                        break;
                }
            }
            catch (Exception ex)
            {
                model.FinishError(ex.Message);
                Logger.TraceError(ex);
            }
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsVisible)
                await Execute("cmdRefresh", null);
        }
    }
}
