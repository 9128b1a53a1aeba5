using System;
using System.IO;
using System.Reflection;

namespace Utilities
{
    public static class Utils
    {
        /// <summary>
        /// The build date of the running program, taken as the time its file was written.
        /// </summary>
        public static DateTime GetTimestamp()
        {
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return File.GetLastWriteTime(assembly.Location);
        }
    }
}
