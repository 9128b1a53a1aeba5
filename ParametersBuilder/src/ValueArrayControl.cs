/*
 * Holds a parameter whose value is a brace-enclosed, comma-separated list and exposes it as a
 * bindable collection of items. Setting Value parses the text into ArrayParValue items labelled
 * from LabelArray, and reading Value joins the items back. A change notification from any item
 * marks the control edited. Item building goes through virtual methods so derived controls can
 * replace how items are created and labelled.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;

namespace ParametersBuilder
{
    public class ValueArrayControl : ControlBase, IValueArrayHolder
    {
        private readonly string _avValues;

        public string[] LabelArray { get; set; }

        public ObservableCollection<IParValue> ValueArray { get; set; } = new ObservableCollection<IParValue>();

        /// <summary>
        /// Matches ranges written as "[min…max]", with an optional minus sign and decimal point,
        /// capturing both bounds.
        /// </summary>
        private readonly Regex regNum = new Regex(@"\[(-?\d*\.{0,1}\d+)…(-?\d*\.{0,1}\d+)]");

        /// <summary>
        /// avValues: command AV with specified borders 
        /// labelArray: optional labels for each item
        /// </summary>
        /// <param name="avValues"></param>
        /// <param name="labelArray"></param>
        public ValueArrayControl(string avValues /* command AV with specified borders */, string[] labelArray = null /*optional labels for each item*/)
        {
            // Without labels LabelArray stays null, and items are then labelled "Value 0", "Value
            // 1" and so on.
            if (labelArray != null)
            {
                LabelArray = labelArray;

            }
            _avValues = avValues;
        }

        /// <summary>
        /// A copy keeps the value ranges and labels.
        /// </summary>
        internal override ControlBase CreateCopy()
        {
            // Item values are not carried over; the copy starts with an empty ValueArray.
            return new ValueArrayControl(_avValues, LabelArray);
        }

        internal string AvValues => _avValues;

        public override string Value
        {
            get { return ValuesToString(); }
            set
            {
                // Items are rebuilt before IsChanged is reset, so a freshly assigned value counts
                // as unedited.
                FillValueArray(value);
                IsChanged = false;
            }
        }

        protected virtual string ValuesToString()
        {
            // For example, items "1", "2" and "3" give "{1,2,3}".
            return "{" + string.Join(",", ValueArray.Select(b => b.Value).ToList()) + "}";
        }

        /// <summary>
        /// Hook between parsing and item creation; the base simply builds items from the parsed
        /// pieces.
        /// </summary>
        protected virtual void UpdateValueArray(string[] list)
        {
            FillValueArray(list);
        }

        protected virtual void FillValueArray(string value)
        {
            // Old items are unsubscribed and dropped first so they can no longer mark the control
            // edited.
            ClearValueArray();
            // Braces at either end and CRLF pairs are removed, then empty pieces are dropped:
            // "{1.5, 2,}" yields "1.5" and " 2".
            var list = value?.Trim(new char[] { '{', '}' }).Replace("\r\n", "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // Empty or null input produces one blank item per label, none without labels.
            if (list == null || list.Count() == 0)
                AddEmptyValues();
            else
                UpdateValueArray(list);
        }


        /// <summary>
        /// A change to any property of any item, not just its value, marks the whole control
        /// edited.
        /// </summary>
        protected virtual void Val_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IsChanged = true;
        }

        public virtual string ArLabel
        {
            get { return this.Label.Replace("Layout", String.Empty); }
        }

        public override bool IsList
        {
            get
            {
                return true;
            }
        }

        public override string Label
        {
            // Removes every "INS" and colon and trims, so "Lever arm INS:" becomes "Lever arm".
            get { return base.Label.Replace("INS", String.Empty).Replace(":", String.Empty).Trim(); }
        }

        private void SetValuesMinMax()
        {
            if (_avValues == null)
                return;
            var ms = regNum.Matches(_avValues);
            var i = 0;
            foreach (Match m in ms)
            {
                if (m.Groups.Count >= 3 && ValueArray[i] is ArrayParValue a )
                {
                    if (float.TryParse(m.Groups[1].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out float min ))
                    {
                        a.Min = min;
                    }
                    if (float.TryParse(m.Groups[2].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out float max))
                    {
                     a.Max = max;
                    }
                }
                i++;
                if (i >= ValueArray.Count)
                    break;
            }
        }

        /// <summary>
        /// Blank items take the labels as given, without the trailing colon that FillValueArray
        /// adds.
        /// </summary>
        protected virtual void AddEmptyValues()
        {
            foreach (var l in LabelArray ?? new string[0])
            {
                var arVal = new ArrayParValue { Value = string.Empty, Label = l };
                arVal.PropertyChanged += Val_PropertyChanged;
                this.ValueArray.Add(arVal);
            }
        }

        protected void ClearValueArray()
        {
            foreach (var v in ValueArray)
            {
                if (v is INotifyPropertyChanged notifier)
                    notifier.PropertyChanged -= Val_PropertyChanged;
            }
            this.ValueArray.Clear();
        }

        /// <summary>
        /// Each piece is trimmed and labelled LabelArray[i] plus ":" while labels last, then "Value
        /// i"; three pieces with labels X and Y get "X:", "Y:" and "Value 2".
        /// </summary>
        protected virtual void FillValueArray(string[] list)
        {
            for (int i = 0; i < list.Count(); i++)
            {
                ArrayParValue arVal = new ArrayParValue()
                {
                    Value = list[i].Trim(),
                    Label = LabelArray != null && i < LabelArray.Length ? LabelArray[i] + ":" : "Value " + i,
                };
                // Subscribing after the initializer means building the item does not itself mark
                // the control edited.
                arVal.PropertyChanged += Val_PropertyChanged;
                this.ValueArray.Add(arVal);
            }
        }

    }
}
