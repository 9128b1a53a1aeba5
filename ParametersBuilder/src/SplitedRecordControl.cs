using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace ParametersBuilder
{
    /// <summary>
    /// A record parameter whose value is one ';'-separated line, edited field by field: the
    /// NTRIP caster's source table entry (STR record: mountpoint, identifier, format, ...,
    /// latitude, longitude, ..., misc). A leading "STR" and surrounding quotes are kept as read.
    /// </summary>
    public class SplitedRecordControl : ControlBase
    {
        private const char Separator = ';';
        private const string RecordType = "STR";
        private bool _hasType;
        private bool _quoted;
        private bool _filling;

        public ObservableCollection<RecordField> Fields { get; } = new ObservableCollection<RecordField>();

        /// <summary>
        /// Builds the fields; call once after the control is set up.
        /// </summary>
        public void Init()
        {
            foreach (var field in Fields)
                field.PropertyChanged -= FieldChanged;
            Fields.Clear();
            Add("mountpoint", "string", 100);
            Add("identifier", "string");
            Add("format", "string");
            Add("format-details", "string");
            Add("carrier", "enum", 0, "0", "1", "2");
            Add("nav-system", "string");
            Add("network", "string");
            Add("country", "string", 3);
            Add("latitude", "single");
            Add("longitude", "single");
            Add("nmea", "enum", 0, "0", "1");
            Add("solution", "enum", 0, "0", "1");
            Add("generator", "string");
            Add("compr-encryp", "string");
            Add("authentication", "enum", 0, "N", "B", "D");
            Add("fee", "enum", 0, "N", "Y");
            Add("bitrate", "int");
            Add("misc", "string");
            if (_value != null)
                Fill(_value);
        }

        private void Add(string label, string type, int length = 0, params string[] values)
        {
            var field = new RecordField { Label = label, Type = type, Length = length, Values = values.Length > 0 ? values.ToList() : null };
            field.PropertyChanged += FieldChanged;
            Fields.Add(field);
        }

        private void FieldChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_filling || e.PropertyName != "Value")
                return;
            _value = Join();
            IsChanged = true;
            RaisePropertyChanged("Value");
        }

        /// <summary>
        /// Reads as the fields joined with ';'; text beyond the last field stays in it.
        /// </summary>
        public override string Value
        {
            get { return _value; }
            set
            {
                if (_value == value)
                    return;
                _value = value;
                Fill(value);
                IsChanged = true;
                RaisePropertyChanged("Value");
            }
        }

        private void Fill(string value)
        {
            var text = (value ?? string.Empty).Trim();
            _quoted = text.Length > 1 && text.StartsWith("\"") && text.EndsWith("\"");
            if (_quoted)
                text = text.Substring(1, text.Length - 2);
            var parts = new List<string>(text.Split(Separator));
            _hasType = parts.Count > 0 && parts[0] == RecordType;
            if (_hasType)
                parts.RemoveAt(0);
            _filling = true;
            for (var i = 0; i < Fields.Count; i++)
            {
                if (i == Fields.Count - 1 && parts.Count > Fields.Count)
                    Fields[i].Value = string.Join(Separator.ToString(), parts.Skip(i));
                else
                    Fields[i].Value = i < parts.Count ? parts[i] : string.Empty;
            }
            _filling = false;
        }

        private string Join()
        {
            var line = string.Join(Separator.ToString(), Fields.Select(f => f.Value ?? string.Empty));
            if (_hasType)
                line = RecordType + Separator + line;
            return _quoted ? "\"" + line + "\"" : line;
        }
    }
}
