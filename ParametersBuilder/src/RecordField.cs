using System.Collections.Generic;
using System.ComponentModel;

namespace ParametersBuilder
{
    /// <summary>
    /// One field of a record parameter (SplitedRecordControl); Type picks how it is edited.
    /// </summary>
    public class RecordField : INotifyPropertyChanged
    {
        private string _value = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Label { get; set; }

        /// <summary>
        /// "single" (a coordinate), "enum", "int" or "string".
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Longest text accepted; 0 for no limit.
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// Choices of an "enum" field.
        /// </summary>
        public List<string> Values { get; set; }

        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }
    }
}
