using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Gnss;
using NetInterfaces;
using NetViewModem.Tests.UtilitiesTests;
using Xunit;

namespace NetViewModem.Tests.ControllersTests
{
    /// <summary>
    /// The receiver's files as the Files screen uses them, through GnssViewModel against the
    /// receiver stand-in, over DTP.
    /// </summary>
    public class ReceiverFilesTests
    {
        /// <summary>
        /// The task, or a failure when it takes longer than the seconds given.
        /// </summary>
        private static async Task<T> Within<T>(Task<T> task, int seconds)
        {
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(seconds * 1000)));
            return task.Result;
        }

        [Fact]
        public async Task RecordedFileIsListedDownloadedAndDeleted()
        {
            using (var rig = await GnssViewModelTests.Rig.OpenAsync())
            using (var temp = new TempFolder())
            {
                var model = rig.Model;
                Assert.Equal(string.Empty, await model.CreateFile("rec.jps", 'b'));
                Assert.Equal(string.Empty, await model.StartFile('b', 0.05));
                await model.RefreshFileList();
                Assert.Equal(TelnerenFileState.Recording, model.TelnerenFiles.Single(f => f.Name == "rec.jps").State);
                for (var i = 0; i < 100 && await model.GetCurEpochAsync('b') < 3; i++) await Task.Delay(50);
                Assert.Equal(string.Empty, await model.StoptFile('b'));
                Assert.True(await model.GetCurEpochAsync('b') >= 3);

                await model.RefreshFileList();
                Assert.Equal(TelnerenFileState.Fixed, model.TelnerenFiles.Single(f => f.Name == "rec.jps").State);
                Assert.Equal(string.Empty, await Within(model.StartDownloadFile(temp.Path, "rec.jps", null), 20));
                var data = File.ReadAllBytes(temp.File("rec.jps"));
                Assert.Equal(rig.StandIn.ReadFile("/log/rec.jps"), data);
                // An epoch of the default set: the receiver time (~~) and position (PG).
                Assert.StartsWith("~~", Encoding.ASCII.GetString(data));
                Assert.Contains("PG", Encoding.ASCII.GetString(data));

                Assert.True(await model.DeleteFile("rec.jps"));
                Assert.DoesNotContain(model.TelnerenFiles, f => f.Name == "rec.jps");
                Assert.Null(rig.StandIn.ReadFile("/log/rec.jps"));
            }
        }

        [Fact]
        public async Task UploadedFileIsStoredInLog()
        {
            using (var rig = await GnssViewModelTests.Rig.OpenAsync())
            using (var temp = new TempFolder())
            {
                var data = new byte[1500];
                new Random(3).NextBytes(data);
                File.WriteAllBytes(temp.File("up.bin"), data);

                Assert.Equal(OperationResult.Success, await Within(rig.Model.StartUploadFile(temp.File("up.bin"), "up.bin", null), 20));

                Assert.Equal(data, rig.StandIn.ReadFile("/log/up.bin"));
                await rig.Model.RefreshFileList();
                Assert.Contains(rig.Model.TelnerenFiles, f => f.Name == "up.bin");
            }
        }

        /// <summary>
        /// Cancels the transfer at its first progress.
        /// </summary>
        private class CancelAtFirstBlock : IObserver<IFileLoadStatus>
        {
            private readonly Controllers.Receiver.GnssViewModel _model;

            public CancelAtFirstBlock(Controllers.Receiver.GnssViewModel model)
            {
                _model = model;
            }

            public void OnNext(IFileLoadStatus value) => _model.CancelFileTransfer();
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        /// <summary>
        /// The receiver answers the abort with silence, so the cancel waits out the sender's
        /// watchdog (20 s) once, and then the upload ends cancelled with the session free.
        /// </summary>
        [Fact]
        public async Task CancelledUploadEndsWithTheSessionFree()
        {
            using (var rig = await GnssViewModelTests.Rig.OpenAsync())
            using (var temp = new TempFolder())
            {
                File.WriteAllBytes(temp.File("big.bin"), new byte[100000]);

                var result = await Within(rig.Model.StartUploadFile(temp.File("big.bin"), "big.bin", new CancelAtFirstBlock(rig.Model)), 40);

                Assert.Equal(OperationResult.Cancel, result);
                Assert.True(await rig.Model.CheckFileExists("log1213a.jps"));
            }
        }

        [Fact]
        public async Task RefusedDownloadEndsAtOnceWithTheSessionFree()
        {
            using (var rig = await GnssViewModelTests.Rig.OpenAsync())
            using (var temp = new TempFolder())
            {
                var model = rig.Model;
                var error = await Within(model.StartDownloadFile(temp.Path, "none.jps", null), 10);

                Assert.Contains("no such file", error);
                Assert.Null(model.FileTransfer);
                Assert.True(await model.CheckFileExists("log1213a.jps"));
            }
        }

        [Fact]
        public async Task DamagedBlocksAreResentAndTaken()
        {
            using (var rig = await GnssViewModelTests.Rig.OpenAsync())
            using (var temp = new TempFolder())
            {
                rig.StandIn.NoisyDataBlock = 1;
                rig.StandIn.NoisyEndBlock = 2;

                Assert.Equal(string.Empty, await Within(rig.Model.StartDownloadFile(temp.Path, "log1213a.jps", null), 20));

                Assert.Equal(rig.StandIn.ReadFile("/log/log1213a.jps"), File.ReadAllBytes(temp.File("log1213a.jps")));
            }
        }
    }
}
