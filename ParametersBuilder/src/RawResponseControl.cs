using System;
using System.Collections.Generic;

namespace ParametersBuilder
{
    /// <summary>
    /// A read-only reply shown as sections: a line ending with ':' starts a section named by it,
    /// the lines after it are the section's values.
    /// </summary>
    public class RawResponseControl : ControlBase
    {
        public Dictionary<string, IEnumerable<string>> Sections { get; private set; } = new Dictionary<string, IEnumerable<string>>();

        public override string Value
        {
            get { return base.Value; }
            set
            {
                base.Value = value;
                Sections = Parse(value);
                RaisePropertyChanged("Sections");
            }
        }

        /// <summary>
        /// Lines before the first section go to a section with an empty name.
        /// </summary>
        internal static Dictionary<string, IEnumerable<string>> Parse(string value)
        {
            var sections = new Dictionary<string, IEnumerable<string>>();
            if (string.IsNullOrEmpty(value))
                return sections;
            List<string> current = null;
            foreach (var raw in value.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                var line = raw.Trim();
                if (line.Length == 0)
                    continue;
                if (line.EndsWith(":"))
                {
                    var key = line.TrimEnd(':').Trim();
                    if (!sections.ContainsKey(key))
                        sections[key] = new List<string>();
                    current = (List<string>)sections[key];
                    continue;
                }
                if (current == null)
                {
                    if (!sections.ContainsKey(string.Empty))
                        sections[string.Empty] = new List<string>();
                    current = (List<string>)sections[string.Empty];
                }
                current.Add(line);
            }
            return sections;
        }
    }
}
