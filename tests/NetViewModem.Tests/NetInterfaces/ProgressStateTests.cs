using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using LocalResources.Properties;
using NetInterfaces;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.NetInterfacesTests
{
    public class ProgressStateTests
    {
        [Fact]
        public void DownloadProgressShowsPercentAndSizes()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var state = new DownloadingProgressState();
                var changed = new List<string>();
                state.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

                state.UpdateProgress(1536, 1048576, 0);

                Assert.Equal(0, state.Progress);
                Assert.Equal("0 (1.50 KB / 1024.00 KB)", state.ProgressInfo);
                Assert.Contains("ProgressInfo", changed);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ReusedStateShowsTheSizeOfTheCurrentDownload()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var state = new DownloadingProgressState();
                state.UpdateProgress(512, 2048, 25);

                state.UpdateProgress(3 * 1048576, 6 * 1048576, 50);

                Assert.Equal(50, state.Progress);
                Assert.Equal("50 (3.00 MB / 6.00 MB)", state.ProgressInfo);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ActivityRunsFromStartToErrorAndBackToIdle()
        {
            IActivityState state = new ActivityState();

            state.StartAction(RcParameterAction.Saving);
            Assert.Equal(Resources.Saving, state.Info);
            Assert.Equal(OperationResult.Started, state.Result);

            state.UpdateProgress(10, 100, 10);
            state.FinishError("receiver refused");
            Assert.Equal(OperationResult.Error, state.Result);
            Assert.Equal("receiver refused", state.ActionError);

            state.StartAction(ReceiverAction.UploadFile);
            Assert.Equal(ReceiverAction.UploadFile, state.Activity);
            Assert.Equal(string.Empty, state.ActionError);
            Assert.Equal(0, state.Progress);

            state.WaitingInfo = "rebooting";
            state.PostponeAction();
            Assert.Equal("rebooting", state.Info);
            Assert.Equal(ReceiverAction.UploadFile, state.Activity);

            state.ClearAction();
            Assert.Equal(ReceiverAction.None, state.Activity);
            Assert.Equal(OperationResult.None, state.Result);
            Assert.Equal(string.Empty, state.Info);
        }
    }
}
