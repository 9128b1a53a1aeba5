using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.UtilitiesTests
{
    public class ZipTests
    {
        private static void MakeZip(string path, string password)
        {
            using (var zip = new ZipOutputStream(File.Create(path)))
            {
                zip.Password = password;
                zip.PutNextEntry(new ZipEntry("fw_1.2/main.ldr"));
                var data = new byte[] { 1, 2, 3, 4 };
                zip.Write(data, 0, data.Length);
                zip.PutNextEntry(new ZipEntry("fw_1.2/boot/boot.ldr"));
                zip.Write(data, 0, 2);
            }
        }

        [Fact]
        public void PasswordProtectedArchiveIsExtractedWithItsFolders()
        {
            using (var temp = new TempFolder())
            {
                var zip = temp.File("fw_1.2.zip");
                MakeZip(zip, "secret");
                var target = Path.Combine(temp.Path, "out");

                ZipUtilities.ExtractZipFile(zip, "secret", target);

                Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(Path.Combine(target, "fw_1.2", "main.ldr")));
                Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(Path.Combine(target, "fw_1.2", "boot", "boot.ldr")));
            }
        }

        [Fact]
        public void PlainArchiveNeedsNoPasswordAndAWrongPasswordIsRefused()
        {
            using (var temp = new TempFolder())
            {
                var plain = temp.File("plain.zip");
                MakeZip(plain, null);
                ZipUtilities.ExtractZipFile(plain, string.Empty, Path.Combine(temp.Path, "plain"));
                Assert.True(File.Exists(Path.Combine(temp.Path, "plain", "fw_1.2", "main.ldr")));

                var locked = temp.File("locked.zip");
                MakeZip(locked, "secret");
                // The one-byte password check lets 1 wrong password in 256 through; inflating then fails.
                Assert.ThrowsAny<ICSharpCode.SharpZipLib.SharpZipBaseException>(() => ZipUtilities.ExtractZipFile(locked, "wrong", Path.Combine(temp.Path, "locked")));
            }
        }
    }
}
