using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Utilities;

namespace Controllers
{
    /// <summary>
    /// Update-service UUIDs of modem firmware, looked up in JSON lists shipped under Resources:
    /// gsm_updates.json holds entries {"model", "gsmModel", "vendor", "operator", "uuid"},
    /// radio_updates.json holds entries {"model", "uuid"} and, for one radio of a receiver model,
    /// {"model", "radioId", "uuid"}. Text fields compare ignoring case.
    /// </summary>
    public static class ModemDescription
    {
        private const string RadioUpdatesFile = "Resources\\radio_updates.json";

        /// <summary>
        /// The path relative to the program folder.
        /// </summary>
        public static string GetInResourcePath(string relativePath)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath.Replace('\\', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// UUID of the first entry of path whose four fields all match, or null.
        /// </summary>
        public static UUID GetGsmUpdateUuid(string path, string model, string gsmModel, string vendor, string modOperator)
        {
            var entry = Read(path).FirstOrDefault(e => Same(e, "model", model) && Same(e, "gsmModel", gsmModel)
                && Same(e, "vendor", vendor) && Same(e, "operator", modOperator));
            return entry == null ? null : new UUID((string)entry["uuid"]);
        }

        /// <summary>
        /// UUID of the first entry of path for model that names no radio, or null.
        /// </summary>
        public static UUID GetRadioUpdateUuid(string path, string model)
        {
            var entry = Read(path).FirstOrDefault(e => Same(e, "model", model) && e["radioId"] == null);
            return entry == null ? null : new UUID((string)entry["uuid"]);
        }

        /// <summary>
        /// Server id (UUID text) of the firmware for radio radioId inside receiver model, from
        /// the program's radio_updates.json; null when that radio has no entry of its own.
        /// </summary>
        public static string GetModemUuidForReceiver(uint radioId, string model)
        {
            var entry = Read(GetInResourcePath(RadioUpdatesFile)).FirstOrDefault(e => Same(e, "model", model)
                && e["radioId"] != null && (uint)e["radioId"] == radioId);
            return (string)entry?["uuid"];
        }

        private static JArray Read(string path)
        {
            return JArray.Parse(File.ReadAllText(path));
        }

        private static bool Same(JToken entry, string field, string value)
        {
            return string.Equals((string)entry[field], value, StringComparison.OrdinalIgnoreCase);
        }
    }
}
