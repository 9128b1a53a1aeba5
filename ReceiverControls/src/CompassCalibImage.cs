using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Resources;

namespace ReceiverControls
{
    /// <summary>
    /// Receiver models that have their own compass calibration picture. A picture is a resource
    /// "Images/Compass/&lt;model&gt;_compass.png" of this assembly; the list holds the lower-case
    /// &lt;model&gt; parts, longest first, so that the most specific prefix of a model name wins.
    /// </summary>
    internal static class CompassCalibImage
    {
        private const string Folder = "images/compass/";
        private const string Suffix = "_compass.png";

        private static readonly Lazy<string[]> Models = new Lazy<string[]>(FindModels);

        public static IEnumerable<string> List => Models.Value;

        /// <summary>
        /// WPF resources are kept in "&lt;assembly&gt;.g.resources" under lower-case relative paths.
        /// Without that stream (no images built in) the list is empty.
        /// </summary>
        private static string[] FindModels()
        {
            var assembly = typeof(CompassCalibImage).Assembly;
            using (var stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources"))
            {
                if (stream == null)
                    return new string[0];

                using (var reader = new ResourceReader(stream))
                {
                    return reader.Cast<DictionaryEntry>()
                        .Select(entry => entry.Key as string)
                        .Where(key => key != null
                            && key.StartsWith(Folder, StringComparison.OrdinalIgnoreCase)
                            && key.EndsWith(Suffix, StringComparison.OrdinalIgnoreCase)
                            && key.Length > Folder.Length + Suffix.Length)
                        .Select(key => key.Substring(Folder.Length, key.Length - Folder.Length - Suffix.Length).ToLowerInvariant())
                        .Where(model => model.IndexOf('/') < 0)
                        .Distinct()
                        .OrderByDescending(model => model.Length)
                        .ToArray();
                }
            }
        }
    }
}
