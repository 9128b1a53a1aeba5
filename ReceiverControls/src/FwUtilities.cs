/*
 * Static helpers for checking receiver firmware files before use. They read a version and a board
 * name from a file name, test names against a board, read a hardware byte from a file's header,
 * and list or check the files in an unpacked folder. The name checks work on strings only, while
 * GetFirmwareHw and its callers open each file, so those paths must exist and be readable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace ReceiverControls
{
    public static class FwUtilities
    {
        #region Public

        /// <summary>
        /// Returns true when the name's _main_build_rev version is at least the given one,
        /// comparing main, then build, then revision. For example, "x_2_5_10" against 2,5,3 ties on
        /// main and build and passes because 10 &gt;= 3.
        /// </summary>
        public static bool ChecFwVerHigh(string fileName, int main, int build, int rev)
        {
            Debug.WriteLine("ChecFwVeralid");
            Match match = _fwVer.Match(fileName);
            if (match.Success)
            {
                if (match.Groups.Count >= 4)
                {
                    int matchMain;
                    int matchBuild;
                    int matchRev;
                    if (int.TryParse(match.Groups[1].Value, out matchMain) &&
                        int.TryParse(match.Groups[2].Value, out matchBuild) &&
                         int.TryParse(match.Groups[3].Value, out matchRev))
                    {
                        if (matchMain != main)
                            return matchMain > main ;
                        if (matchBuild != build)
                            return matchBuild > build;
                        return matchRev >= rev;
                    }
                }
            }

            // Reached when no _n_n_n version parses; any name holding a dashed dotted version such
            // as "-1.2.3" then passes without its numbers being compared.
            match = _fwVerNew.Match(fileName);
            return match.Success;
        }
       
        public static string GetBoard(string board)
        {
            // For "triumph_12" the greedy word group gives "triumph"; a name without an underscore
            // followed by digits gives an empty string.
            Match match = _fwBoard.Match(board);
            if (match.Success && match.Groups.Count > 1)
            {
                return match.Groups[1].ToString();
            }
            return string.Empty;
        }

        public static string GetFirmwareFileName(string path)
        {
            return Path.GetFileName(path);
        }

        public static bool CheckFirmwareFileName(string fileName, string board)
        {
            // A triumph board needs names starting with "triumph1", while other boards need only
            // their own name as a prefix, ignoring case.
            if (board.ToLower() == "triumph")
            {
                return fileName.StartsWith(board + "1", StringComparison.InvariantCultureIgnoreCase);
            }
            return fileName.StartsWith(board, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool CheckRtpkFirmwareFileName(string fileName, string board)
        {
            if (board.ToLower() == "triumph")
            {
                // The "-rtpk-" marker is matched case-sensitively, while the board name is matched
                // anywhere in the name, ignoring case.
                return fileName.Contains("-rtpk-") && fileName.ToLower().Contains(board.ToLower() + "1");
            }
            return fileName.Contains("-rtpk-") && fileName.ToLower().Contains(board.ToLower());
        }

        public static int GetFirmwareHw(string firmwarePath)
        {
            int hw = 0;
            using (FileStream fileStream = new FileStream(firmwarePath, FileMode.Open, FileAccess.Read))
            {
                fileStream.Seek(0, SeekOrigin.Begin);
                int counter = 0;
                int i = 0;
                // Counts leading 0xFF bytes: exactly four of them make the fifth byte the hardware
                // value, while fewer or more fall back to the byte at offset 13.
                while (counter <= 4)
                {
                    i = fileStream.ReadByte();
                    if (i != 0xFF)
                    {
                        break;
                    }
                    counter++;
                }
                if (counter == 4) hw = i;
                else
                {
                    byte[] buffer = new byte[1];
                    fileStream.Seek(13, SeekOrigin.Begin);
                    fileStream.Read(buffer, 0, 1);
                    hw = buffer[0];
                }
            }
            return hw;
        }

        public static bool CheckFirmwareHw(string fileName, int hw)
        {
            return hw == GetFirmwareHw(fileName);
        }

        public static string GetUnVersionFwFolderPath(string tempPath)
        {
            string[] directories = Directory.GetDirectories(tempPath);
            if (directories != null && directories.Count() > 0)
            {
                // Yields the first subdirectory in the order the listing returns, or an empty
                // string when there is none.
                return directories[0];
            }
            return string.Empty;
        }

        public static List<string> GetSortedFileList(string folder)
        {
            // Keeps only files whose names begin with a digit and sorts full paths as plain
            // strings, so "10..." comes before "2...".
            var fs = Directory.GetFiles(folder).Where(f => Char.IsDigit(Path.GetFileName(f)[0])).ToList();
            fs.Sort();
            return fs;
        }

        public static bool CheckFwFilesForHw(List<string> fwFiles, int hw)
        {
            foreach (string fwFile in fwFiles)
            {
                int fwHw = GetFirmwareHw(fwFile);
                    // A file marked 254 is accepted for any hardware, and an empty list passes.
                    if (fwHw != hw && fwHw != 254)
                    {
                        return false;
                    }
                
            }

            return true;
        }

        #endregion

        private static readonly Regex _fwBoard = new Regex(@"(\w+)_\d+");
        private static readonly Regex _fwVer = new Regex(@"_(\d+)_(\d+)_(\d+)");
        private static readonly Regex _fwVerNew = new Regex(@"-(\d+\.\d+\.\d+)");
    }

}
