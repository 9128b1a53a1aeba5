using System;
using ICSharpCode.SharpZipLib.Zip;

namespace Utilities
{
    public static class ZipUtilities
    {
        /// <summary>
        /// Extracts every entry of the archive under the folder, keeping the archive's folders. An
        /// empty password means the archive is not encrypted; a wrong one throws ZipException.
        /// </summary>
        public static void ExtractZipFile(string zip, string password, string folder)
        {
            if (string.IsNullOrEmpty(zip)) throw new ArgumentNullException("zip");
            if (string.IsNullOrEmpty(folder)) throw new ArgumentNullException("folder");

            var fastZip = new FastZip();
            if (!string.IsNullOrEmpty(password))
                fastZip.Password = password;
            fastZip.ExtractZip(zip, folder, null);
        }
    }
}
