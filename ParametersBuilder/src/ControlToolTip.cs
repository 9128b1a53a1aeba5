using System.Text;

namespace ParametersBuilder
{
    /// <summary>
    /// Tooltip of a parameter control, taken from the firmware parameter description.
    /// </summary>
    public class ControlToolTip
    {
        public string Description { get; set; }

        public string Name { get; set; }

        public string Access { get; set; }

        public string DefaultValue { get; set; }

        public string Type { get; set; }

        public string Values { get; set; }

        public string ReferenceDescription { get; set; }

        internal ControlToolTip Copy()
        {
            return (ControlToolTip)MemberwiseClone();
        }

        /// <summary>
        /// The text shown: description, path, then each filled detail on its own line.
        /// </summary>
        public override string ToString()
        {
            var text = new StringBuilder(Description);
            Append(text, "", Name);
            Append(text, "", Access);
            Append(text, "Type: ", Type);
            Append(text, "Values: ", Values);
            Append(text, "Default: ", DefaultValue);
            Append(text, "", ReferenceDescription);
            return text.ToString();
        }

        private static void Append(StringBuilder text, string caption, string value)
        {
            if (!string.IsNullOrEmpty(value))
                text.AppendLine().Append(caption).Append(value);
        }
    }
}
