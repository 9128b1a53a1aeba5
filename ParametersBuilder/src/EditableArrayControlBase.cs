using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace ParametersBuilder
{
    /// <summary>
    /// A list parameter such as "{1539.9825,1545.5}" edited entry by entry: entries can be added
    /// up to Max, deleted down to Min and edited in place, and one entry can be marked as the one
    /// an index parameter points at (Index, 0-based).
    /// </summary>
    public class EditableArrayControlBase : ControlBase, IEditableArrayControl
    {
        private int _index = -1;

        public ObservableCollection<StringObject> Items { get; } = new ObservableCollection<StringObject>();

        public int Min { get; set; }

        /// <summary>
        /// Most entries allowed; 0 for no limit.
        /// </summary>
        public int Max { get; set; }

        /// <summary>
        /// Takes the wrapped control's place: its path, texts, access and value.
        /// </summary>
        public EditableArrayControlBase(ControlBase wrapped)
        {
            Name = wrapped.Name;
            Label = wrapped.Label;
            ToolTip = wrapped.ToolTip;
            Access = wrapped.Access;
            ParType = wrapped.ParType;
            Condition = wrapped.Condition;
            ConditionValue = wrapped.ConditionValue;
            ResetRequired = wrapped.ResetRequired;
            GridColumn = wrapped.GridColumn;
            GridRow = wrapped.GridRow;
            GridColumnSpan = wrapped.GridColumnSpan;
            HorizontalAlignment = wrapped.HorizontalAlignment;
            Resource = "EditableArray";
            IsList = true;
            if (wrapped.Value != null)
                Fill(wrapped.Value);
            Content = this;
        }

        /// <summary>
        /// The entries that are not deleted or blank, e.g. "{a,b}".
        /// </summary>
        public override string Value
        {
            get
            {
                return "{" + string.Join(",", Items.Where(i => !i.Deleted && !string.IsNullOrWhiteSpace(i.Value)).Select(i => i.Value.Trim())) + "}";
            }
            set
            {
                if (value == Value)
                    return;
                Fill(value);
                IsChanged = true;
                RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// The marked entry; -1 for none.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                MarkIndex();
                RaisePropertyChanged("Index");
            }
        }

        private void Fill(string value)
        {
            Items.Clear();
            var entries = (value ?? string.Empty).Trim('{', '}').Replace("\r\n", "")
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var entry in entries)
                Items.Add(new StringObject { Value = entry.Trim() });
            MarkIndex();
        }

        private void MarkIndex()
        {
            for (var i = 0; i < Items.Count; i++)
                Items[i].IsChecked = i == _index;
        }

        /// <summary>
        /// Marks the entry the index parameter points at, without raising Index back to it.
        /// </summary>
        public void CheckFreq(int index, bool isChanged)
        {
            _index = index;
            MarkIndex();
        }

        /// <summary>
        /// Adds a blank entry in edit mode, unless Max entries are there.
        /// </summary>
        public void AddNew()
        {
            if (Max > 0 && Items.Count(i => !i.Deleted) >= Max)
                return;
            Items.Add(new StringObject { Value = string.Empty, Editing = true });
        }

        /// <summary>
        /// Removes the entries marked deleted; when fewer than Min would be left, the marks are
        /// taken back instead.
        /// </summary>
        public void Delete()
        {
            var deleted = Items.Where(i => i.Deleted).ToList();
            if (deleted.Count == 0)
                return;
            if (Items.Count - deleted.Count < Min)
            {
                foreach (var item in deleted)
                    item.Deleted = false;
                return;
            }
            foreach (var item in deleted)
                Items.Remove(item);
            if (_index >= Items.Count)
                _index = -1;
            MarkIndex();
            IsChanged = true;
            RaisePropertyChanged("Value");
        }

        /// <summary>
        /// Takes the checked entry as Index. Runs after the radio button's binding has written
        /// the check to the entry.
        /// </summary>
        public void SetIndex()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var checkedItem = Items.FirstOrDefault(i => i.IsChecked);
                var index = checkedItem == null ? -1 : Items.IndexOf(checkedItem);
                if (index >= 0 && index != _index)
                    Index = index;
            }));
        }
    }
}
