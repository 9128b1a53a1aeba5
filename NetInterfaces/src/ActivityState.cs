using Utilities;

namespace NetInterfaces
{
    /// <summary>
    /// Bindable activity state. Starting an action (a receiver action or a
    /// parameter action) shows its label in Info and sets Result to
    /// Started; finishing sets Result; ClearAction returns to an idle state.
    /// </summary>
    public class ActivityState : DownloadingProgressState, IActivityState
    {
        private ReceiverAction _activity;
        private OperationResult _result;
        private string _info = string.Empty;
        private string _waitingInfo = string.Empty;

        public ReceiverAction Activity
        {
            get { return _activity; }
            private set
            {
                _activity = value;
                RaisePropertyChanged("Activity");
            }
        }

        public OperationResult Result
        {
            get { return _result; }
            private set
            {
                _result = value;
                RaisePropertyChanged("Result");
            }
        }

        public string Info
        {
            get { return _info; }
            set
            {
                _info = value;
                RaisePropertyChanged("Info");
            }
        }

        public string WaitingInfo
        {
            get { return _waitingInfo; }
            set
            {
                _waitingInfo = value;
                RaisePropertyChanged("WaitingInfo");
            }
        }

        public void StartAction(ReceiverAction activity)
        {
            Activity = activity;
            Start(activity.GetLocalizedDescription());
        }

        public void StartAction(RcParameterAction activity)
        {
            Activity = ReceiverAction.None;
            Start(activity.GetLocalizedDescription());
        }

        public void FinishAction(OperationResult result)
        {
            WaitingInfo = string.Empty;
            Result = result;
        }

        public void FinishCancel()
        {
            FinishAction(OperationResult.Canceled);
        }

        public void FinishError(string message)
        {
            ActionError = message;
            FinishAction(OperationResult.Error);
        }

        public void ClearAction()
        {
            Activity = ReceiverAction.None;
            Result = OperationResult.None;
            Info = string.Empty;
            WaitingInfo = string.Empty;
            ActionError = string.Empty;
            Progress = 0;
            ProgressInfo = string.Empty;
        }

        public void PostponeAction()
        {
            Progress = 0;
            ProgressInfo = string.Empty;
            if (!string.IsNullOrEmpty(WaitingInfo))
                Info = WaitingInfo;
        }

        private void Start(string info)
        {
            ActionError = string.Empty;
            WaitingInfo = string.Empty;
            Progress = 0;
            ProgressInfo = string.Empty;
            Info = info ?? string.Empty;
            Result = OperationResult.Started;
        }
    }
}
