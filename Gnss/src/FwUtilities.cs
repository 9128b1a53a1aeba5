/*
 * Static helpers that decide whether a firmware file fits a receiver board and its hardware, and
 * whether the file's version is newer than the running one. Versions are read from file names in
 * two forms: an underscore form such as _3_12_5 and a dash-dot form such as -3.12.5.
 * CheckFwUpToUpgrade first splits the running version string into numbers with ParseFwVersion,
 * then passes them to the file-name comparisons. Hardware IDs come from header bytes read out of
 * the firmware files themselves.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Gnss
{
    public static class FwUtilities
    {
        /// <summary>
        /// Compares the underscore version in the name with main.build.rev, part by part, and the
        /// first part that differs decides; an equal version counts as high. Example: 'x_3_12_5'
        /// against 3, 12, 4 has equal main and build, then 5 &gt;= 4 gives true. If there is no
        /// underscore version, or a part overflows int, the result is only whether the name holds a
        /// dash-dot version at all.
        /// </summary>
        public static bool ChecFwVerHigh(string fileName, int main, int build, int rev)
        {
            Match match = _fwVer.Match(fileName);
            if (match.Success)
            {
                if (match.Groups.Count >= 4)
                {
                    int newMain, newBuild, newRev;
                    if (int.TryParse(match.Groups[1].Value, out newMain)
                        && int.TryParse(match.Groups[2].Value, out newBuild)
                        && int.TryParse(match.Groups[3].Value, out newRev))
                    {
                        if (newMain != main)
                        {
                            return newMain > main;
                        }

                        if (newBuild != build)
                        {
                            return newBuild > build;
                        }
                        return newRev >= rev;
                    }
                }
            }
            return _fwVerNew.Match(fileName).Success;
        }


        public static string GetBoard(string board)
        {
            // \w also matches digits and underscores, so the greedy group takes everything before
            // the last underscore-and-digits run: 'Triumph_3_12_5' yields 'Triumph_3_12'.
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
            // A board named triumph (any case) needs the file name to begin with 'triumph1',
            // compared ignoring case.
            if (board.ToLower() == "triumph")
            {
                return fileName.StartsWith(board + "1", System.StringComparison.InvariantCultureIgnoreCase);
            }

            // When the board contains 'hda' in any case, only the text before its first occurrence
            // must prefix the name; for example, 'TRE3HDA' requires 'TRE3'.
            if (board.ToLower().Contains("hda"))
            {
                return fileName.StartsWith(board.Substring(0, board.ToLower().IndexOf("hda")), System.StringComparison.InvariantCultureIgnoreCase);
            }

            return fileName.StartsWith(board, System.StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Uses the same board rules as CheckFirmwareFileName, but the board token may sit anywhere
        /// in the name, and the name must also contain '-rtpk-' in exactly that lower case.
        /// </summary>
        public static bool CheckRtpkFirmwareFileName(string fileName, string board)
        {
            if (board.ToLower() == "triumph")
            {
                return fileName.Contains("-rtpk-") && fileName.ToLower().Contains(board.ToLower() + "1");
            }

            if (board.ToLower().Contains("hda"))
            {
                return fileName.Contains("-rtpk-") && fileName.ToLower().Contains(board.Substring(0, board.ToLower().IndexOf("hda")).ToLower());
            }

            return fileName.Contains("-rtpk-") && fileName.ToLower().Contains(board.ToLower());
        }


        /// <summary>
        /// Reads a hardware byte from the file header. If the first four bytes are 0xFF, the fifth
        /// byte is the answer, so FF FF FF FF 07 gives 7; otherwise the byte at offset 13 is used.
        /// The loop stops at the first byte that is not 0xFF, so i ends at 4 only for that layout.
        /// Five 0xFF bytes leave i at 5 and fall through to offset 13, and a file that ends right
        /// after four 0xFF bytes returns ReadByte's -1.
        /// </summary>
        public static int GetFirmwareHw(string firmwarePath)
        {
            int hw = 0;
            using (FileStream file = new FileStream(firmwarePath, FileMode.Open, FileAccess.Read))
            {
                file.Seek(0, SeekOrigin.Begin);
                int status;
                int i;
                for (i = 0, status = 0; i <= 4; i++)
                {
                    status = file.ReadByte();
                    if (status != 255)
                        break;
                }

                if (i == 4)
                {
                    hw = status;
                    return hw;
                }

                byte[] hardware = new byte[1];
                file.Seek(13, SeekOrigin.Begin);
                file.Read(hardware, 0, 1);
                hw = hardware[0];
            }
            return hw;
        }


        public static bool CheckFirmwareHw(string fileName, int hw)
        {
            return hw == GetFirmwareHw(fileName);
        }


        /// <summary>
        /// Returns the first subdirectory in the order Directory.GetDirectories gives them, or an
        /// empty string when there is none.
        /// </summary>
        public static string GetUnVersionFwFolderPath(string tempPath)
        {
            string[] directories = Directory.GetDirectories(tempPath);
            if (directories != null && directories.Count() > 0)
            {
                return directories[0];
            }
            return string.Empty;
        }


        public static List<string> GetSortedFileList(string folder)
        {
            // Keeps only files whose name starts with a digit; the default string sort compares
            // whole paths as text, so '10_x' sorts before '2_x'.
            var total = Directory.GetFiles(folder).Where(f => char.IsDigit(Path.GetFileName(f)[0])).ToList();
            total.Sort();
            return total;
        }


        /// <summary>
        /// An empty list passes. Each file is opened in turn; a header reporting 254 is accepted
        /// for any hw, and any other mismatch fails the whole set.
        /// </summary>
        public static bool CheckFwFilesForHw(List<string> fwFiles, int hw)
        {
            foreach (string firmware in fwFiles)
            {
                var curHw = GetFirmwareHw(firmware);
                if (curHw != hw && curHw != 254)
                    return false;
            }
            return true;
        }


        /// <summary>
        /// Prefers the dash-dot version, as in 'fw-3.12.5.bin', with the same ordering as
        /// ChecFwVerHigh. Without it the underscore form is tried, whose own fallback then yields
        /// false. A dash-dot match whose parts overflow int also gives false.
        /// </summary>
        public static bool CheckFwVerHeiger(string newFw, int main, int build, int rev)
        {
            Match match = _fwVerNew.Match(newFw);
            if (!match.Success)
                return ChecFwVerHigh(newFw, main, build, rev);

            if (match.Groups.Count >= 4)
            {
                int newMain, newBuild, newRev;
                if (int.TryParse(match.Groups[1].Value, out newMain)
                    && int.TryParse(match.Groups[2].Value, out newBuild)
                    && int.TryParse(match.Groups[3].Value, out newRev))
                {
                    if (newMain != main)
                        return newMain > main;

                    if (newBuild != build)
                        return newBuild > build;
                    return newRev >= rev;
                }
            }

            return false;
        }


        /// <summary>
        /// Returns {main, build, rev} or null. The revision may carry a suffix after '+' or,
        /// failing that, after '-': '3.12.5+abc' and '3.12.5-beta' both give {3, 12, 5}, while
        /// '3.12.x' gives null because no separator splits it.
        /// </summary>
        public static int[] ParseFwVersion(string fwVer)
        {
            string[] parts = fwVer.Split(new char[] { '.' });
            if (parts.Length >= 3)
            {
                int main;
                int build;
                if (int.TryParse(parts[0], out main) && int.TryParse(parts[1], out build))
                {
                    int rev;

                    if (int.TryParse(parts[2], out rev))
                        return new int[] { main, build, rev };

                    string[] tmp = parts[2].Split(new char[] { '+' });
                    if (tmp.Length < 2)
                        tmp = parts[2].Split(new char[] { '-' });

                    if (tmp.Length >= 2)
                    {
                        int newRev;
                        if (int.TryParse(tmp[0], out newRev))
                        {
                            return new int[] { main, build, newRev };
                        }
                    }

                }
            }

            return null;
        }


        /// <summary>
        /// True when the first space-separated token of curFw appears in newFw, with underscores
        /// turned into dots and no digit on either side. So '3.12.5 build' matches 'tr_3_12_5.bin'
        /// but not 'tr_3_12_50.bin'.
        /// </summary>
        public static bool CheckFwUpToDate(string newFw, string curFw)
        {
            string[] curFwParts = curFw.Split(new char[] { ' ' });
            if (curFwParts.Length >= 1)
            {
                return Regex.IsMatch(newFw.Trim().Replace("_", "."), "(?<![0-9])" + Regex.Escape(curFwParts[0]) + "(?![0-9])");
            }
            return false;
        }


        /// <summary>
        /// An unparsable current version gives false; an equal file version counts as an upgrade
        /// because of the &gt;= on the revision.
        /// </summary>
        public static bool CheckFwUpToUpgrade(string newFw, string curFw)
        {
            string[] curFwParts = curFw.Split(new char[] { ' ' });
            if (curFwParts.Length >= 1)
            {
                int[] curFwVer = ParseFwVersion(curFwParts[0]);
                if (curFwVer != null && curFwVer.Length >= 3)
                {
                    return CheckFwVerHeiger(newFw, curFwVer[0], curFwVer[1], curFwVer[2]);
                }
            }

            return false;
        }

        /// <summary>
        /// Used only by GetBoard.
        /// </summary>
        private static readonly Regex _fwBoard = new Regex(@"(\w+)_\d+");
        private static readonly Regex _fwVer = new Regex(@"_(\d+)_(\d+)_(\d+)");
        private static readonly Regex _fwVerNew = new Regex(@"-(\d+)\.(\d+)\.(\d+)");
    }
}
