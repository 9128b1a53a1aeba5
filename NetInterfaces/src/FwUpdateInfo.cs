/*
 * Plain data holder with four settable properties, all null until assigned.
 */
using System;

using Utilities;

namespace NetInterfaces
{
    public class FwUpdateInfo
    {
        public string DownloadUri { get; set; }
        public string PublicFilePath { get; set; }
        public Version Version { get; set; }
        public string ShortComment { get; set; }
    }
}
