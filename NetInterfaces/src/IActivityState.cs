namespace NetInterfaces
{
    /// <summary>
    /// What a device is doing now: the started action, its result, texts and progress.
    /// </summary>
    public interface IActivityState : IProgressState
    {
        ReceiverAction Activity { get; }

        OperationResult Result { get; }

        string Info { get; set; }

        string WaitingInfo { get; set; }

        void StartAction(ReceiverAction activity);

        void StartAction(RcParameterAction activity);

        void FinishAction(OperationResult result);

        void FinishCancel();

        void FinishError(string message);

        void ClearAction();

        /// <summary>
        /// The action waits for the device (e.g. while it reboots): progress is cleared and the
        /// waiting text is shown.
        /// </summary>
        void PostponeAction();
    }
}
