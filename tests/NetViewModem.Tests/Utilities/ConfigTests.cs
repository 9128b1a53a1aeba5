using System.IO;
using System.Linq;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.UtilitiesTests
{
    public class ConfigTests
    {
        [Fact]
        public void SettingsAreSavedAtOnceAndReadBackAfterReopening()
        {
            using (var temp = new TempFolder())
            {
                var folder = Path.Combine(temp.Path, "app");
                var file = Path.Combine(folder, "Receiver.xml");

                var config = ConfigUtilities.CreateConfig(folder, file, "Receiver");
                Assert.True(File.Exists(file));
                Assert.True(config.ConfigSource.AutoSave);

                config.Set("LastPath", @"C:\logs");
                config.Set("Delay", 250);
                config.Set("Scale", 1.5f);
                config.Set("FullScreen", true);

                // No explicit save: AutoSave wrote every Set to the file.
                var reopened = ConfigUtilities.CreateConfig(folder, file, "Receiver");
                Assert.Equal(@"C:\logs", reopened.GetString("LastPath"));
                Assert.Equal(250, reopened.GetInt("Delay"));
                Assert.Equal(1.5f, reopened.GetFloat("Scale"));
                Assert.True(reopened.GetBoolean("FullScreen"));
                Assert.Equal(new[] { "LastPath", "Delay", "Scale", "FullScreen" }, reopened.GetKeys());
                Assert.Null(reopened.GetString("Missing"));
            }
        }

        [Fact]
        public void WithAutoSaveOffChangesStayInMemory()
        {
            using (var temp = new TempFolder())
            {
                var file = temp.File("Calib.xml");
                var config = ConfigUtilities.CreateConfig(temp.Path, file, "Calib");
                config.Set("Kept", 1);
                config.ConfigSource.AutoSave = false;
                config.Set("Lost", 2);

                var reopened = ConfigUtilities.CreateConfig(temp.Path, file, "Calib");
                Assert.Equal(1, reopened.GetInt("Kept"));
                Assert.DoesNotContain("Lost", reopened.GetKeys());
            }
        }

        [Fact]
        public void SectionsShareOneFile()
        {
            using (var temp = new TempFolder())
            {
                var file = temp.File("NetView.xml");
                ConfigUtilities.CreateConfig(temp.Path, file, "Controllers").Set("A", "1");
                ConfigUtilities.CreateConfig(temp.Path, file, "Other").Set("A", "2");

                Assert.Equal("1", ConfigUtilities.CreateConfig(temp.Path, file, "Controllers").GetString("A"));
                Assert.Equal("2", ConfigUtilities.CreateConfig(temp.Path, file, "Other").GetString("A"));
            }
        }

        [Fact]
        public void AFileThatIsNotASettingsFileIsRefused()
        {
            using (var temp = new TempFolder())
            {
                var file = temp.File("Broken.xml");
                File.WriteAllText(file, "this is not xml");

                Assert.Throws<DravirixNetException>(() => ConfigUtilities.CreateConfig(temp.Path, file, "Broken"));
            }
        }
    }
}
