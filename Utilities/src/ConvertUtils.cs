/*
 * Conversion helpers. Objects go to and from JSON with Newtonsoft.Json, through files or strings,
 * and to and from XML files with XmlSerializer. Byte counts are scaled into 1024-based units for
 * display, strings are cut into fixed-length pieces, and DoubleNanConverter reads doubles that may
 * not be valid. The JSON writers leave out null members. The byte formatters all build on
 * ConvertBytes and return an empty string when input does not parse.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Utilities
{
    public static class ConvertUtils
    {
        /// <summary>
        /// Returns null for a null path and for any read or parse failure, such as a missing file
        /// or JSON that is not a flat string map; the failure is logged.
        /// </summary>
        public static Dictionary<string, string> GetStringByStringFromJson(string path)
        {
            try
            {
                return path == null ? null : JsonDeserializeFromFile(typeof (Dictionary<string, string>), path) as Dictionary<string, string>;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                Logger.TraceError(ex);
                return null;
            }
        }

        /// <summary>
        /// Extension method. The StreamWriter overwrites any existing file, and members whose value
        /// is null are left out of the output.
        /// </summary>
        public static void JsonSerializeToFile(this object obj, string path)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");
            var serializer = new JsonSerializer()
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            using (var sw = new StreamWriter(path))
            {
                using (JsonWriter writer = new JsonTextWriter(sw))
                {
                    serializer.Serialize(writer, obj);
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// The result is an object of `type` that the caller must cast; an empty path throws here,
        /// while the string overload returns null instead.
        /// </summary>
        public static object JsonDeserializeFromFile(Type type, string path)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");
            var serializer = new JsonSerializer();
            using (var sr = new StreamReader(path))
            {
                using (JsonReader reader = new JsonTextReader(sr))
                {
                    var result = serializer.Deserialize(reader, type);
                    reader.Close();
                    return result;
                }
            }
        }

        public static string JsonSerializeToString(object obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            var serializer = new JsonSerializer()
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            // The serializer writes through an invariant-culture StringWriter into the builder,
            // whose text is returned once the writer is closed.
            var sb = new StringBuilder();
            var sw = new StringWriter(sb, CultureInfo.InvariantCulture);
            serializer.Serialize(sw, obj);
            sw.Close();
            return sb.ToString();
        }

        /// <summary>
        /// A null or empty string returns null instead of throwing, so callers must treat null as
        /// "no data".
        /// </summary>
        public static object JsonDeserializeFromString(Type type, string jsonString)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            if (string.IsNullOrEmpty(jsonString))
                return null;
            var serializer = new JsonSerializer()
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            var sr = new StringReader(jsonString);
            return serializer.Deserialize(sr, type);
        }

        public static void XmlSerializeToFile(object obj, string path)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");
            // The serializer is built from the runtime type, so a derived object is written with
            // its own members; an existing file is overwritten.
            var xs = new XmlSerializer(obj.GetType());
            using (TextWriter textwriter = new StreamWriter(path))
            {
                xs.Serialize(textwriter, obj);
                textwriter.Close();
            }
        }

        public static object XmlDeserializeFromFile(Type type, string path)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");
            var xs = new XmlSerializer(type);
            // FileShare.Read lets other readers keep the file open while it is parsed.
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var result = xs.Deserialize(fs);
                fs.Close();
                return result;
            }
        }

        /// <summary>
        /// Divides by 1024 while the value is strictly above 1024, counting steps to pick the unit:
        /// 1536 gives 1.5 KB, 5368709120 gives 5 GB, and 1024 stays at 1024 Bytes. Negative counts
        /// never enter the loop and stay in Bytes.
        /// </summary>
        public static BytesConv ConvertBytes(long bytes)
        {
            string[] dim = {"Bytes", "KB", "MB", "GB", "TB", "PB"};
            var i = 0;
            double dblSByte = bytes;

            double kb = 1024;
            for (i = 0; dblSByte > kb; i++)
            {
                dblSByte = dblSByte / 1024.0;
            }

            return new BytesConv { Digit = dblSByte, Unit = dim[i] };
        }

        /// <summary>
        /// Both values are parsed with the invariant culture, and either one failing gives an empty
        /// string. The unit is printed once when both share it, so "1536", "3072" gives "1.50 /
        /// 3.00 KB", while "512", "2048" gives "512.00 Bytes / 2.00 KB".
        /// </summary>
        public static string BytesProgress(string from, string to)
        {
            try
            {
                long fromLong = 0;
                long toLong = 0;
                if (!long.TryParse(from, NumberStyles.Any, CultureInfo.InvariantCulture,
                                   out fromLong))
                    return "";
                if (!long.TryParse(to, NumberStyles.Any, CultureInfo.InvariantCulture, out toLong))
                    return "";
                var bytes = ConvertBytes(fromLong);
                var bytes2 = ConvertBytes(toLong);

                return bytes.Unit == bytes2.Unit
                           ? string.Format(CultureInfo.InvariantCulture, "{0:0.00} / {1:0.00} {2}", bytes.Digit,
                                           bytes2.Digit, bytes2.Unit)
                           : string.Format(CultureInfo.InvariantCulture, "{0:0.00} {1} / {2:0.00} {3}", bytes.Digit,
                                           bytes.Unit, bytes2.Digit, bytes2.Unit);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                Logger.TraceError(ex);
                return "";
            }
        }

        /// <summary>
        /// Free space is derived as total minus used. With "1024", "4096" the used value stays at
        /// 1024 Bytes while free is 3 KB and total 4 KB, so the mixed form "1024.00 Bytes / 3.00 KB
        /// / 4.00 KB" is chosen; only when all three units match is the unit printed once.
        /// </summary>
        public static string BytesProgressFreeUsedTot(string us, string total)
        {
            try
            {
                long usLong = 0;
                long totalLong = 0;
                if (!long.TryParse(us, NumberStyles.Any, CultureInfo.InvariantCulture,
                                   out usLong))
                    return "";
                if (
                    !long.TryParse(total, NumberStyles.Any, CultureInfo.InvariantCulture,
                                   out totalLong))
                    return "";
                var usBytes = ConvertBytes(usLong);
                var totalBytes = ConvertBytes(totalLong);
                var freeBytes = ConvertBytes(totalLong - usLong);

                return usBytes.Unit == freeBytes.Unit && freeBytes.Unit == totalBytes.Unit
                           ? string.Format(CultureInfo.InvariantCulture, "{0:0.00} / {1:0.00} / {2:0.00} {3}",usBytes.Digit, freeBytes.Digit,
                                           totalBytes.Digit, totalBytes.Unit)
                           : string.Format(CultureInfo.InvariantCulture, "{0:0.00} {1} / {2:0.00} {3} / {4:0.00} {5}", usBytes.Digit,
                                           usBytes.Unit, freeBytes.Digit, freeBytes.Unit, totalBytes.Digit, totalBytes.Unit);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                Logger.TraceError(ex);
                return "";
            }
        }

        /// <summary>
        /// This overload parses with the current culture and returns an empty string on failure;
        /// "1536" becomes "1.50(KB)".
        /// </summary>
        public static string ConvertMemoryToString(string bytes)
        {
            long len;
            return !long.TryParse(bytes, out len) ? string.Empty : ConvertMemoryToString(len);
        }

        public static string ConvertMemoryToString(long bytes)


        {
            var toBytes = ConvertBytes(bytes);
            return string.Format(CultureInfo.InvariantCulture, "{0:0.00}({1})", toBytes.Digit, toBytes.Unit);
        }

        [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly",
            Justification = "Reviewed. Suppression is OK here.")]
        public static IEnumerable<string> SplitStrings(string allVal, int len)
        {
            var res = Regex.Matches(allVal, ".{" + len + "}").Cast<Match>().Select(x => x.Value).ToList();
            var s = res.Count*len;
            if (s < allVal.Length)
            {
                res.Add(allVal.Substring(s));
            }
            return res;
        }

        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass",
            Justification = "Reviewed. Suppression is OK here.")]
        public class BytesConv
        {
            /// <summary>
            /// The value after scaling by 1024 per unit step.
            /// </summary>
            public double Digit;

            /// <summary>
            /// One of Bytes, KB, MB, GB, TB or PB.
            /// </summary>
            public string Unit;
        }

        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate",
            Justification = "Reviewed. Suppression is OK here.")]
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules",
        "SA1402:FileMayOnlyContainASingleClass",
        Justification = "Reviewed. Suppression is OK here.")]
        public class DoubleNanConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return (objectType == typeof(double) ||
                    objectType == typeof(double?));
            }
            public override object ReadJson(JsonReader reader,
                Type objectType,
                object existingValue,
                JsonSerializer serializer)
            {
                double? result;
                try
                {
                    // The null token is checked before JToken.Load, so a null never reaches the
                    // cast.
                    if (reader.TokenType == JsonToken.Null)
                    {
                        return null;
                    }
                    var jToken = JToken.Load(reader);
                    if (objectType == typeof(double?))
                    {
                        return (double?)jToken;
                    }
                    result = (double)jToken;
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex);
                    result = null;
                }
                return result;
            }
            /// <summary>
            /// Because CanWrite is false, the serializer writes doubles itself and never calls
            /// WriteJson.
            /// </summary>
            public override bool CanWrite
            {
                get { return false; }
            }
            public override void WriteJson(JsonWriter writer,
                object value,
                JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
