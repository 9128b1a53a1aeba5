/*
 * Value array whose label set depends on its first item, looked up in LabelsDict. Setting Value
 * stores the parsed pieces and assigns their first piece to CurrentLabels, whose setter swaps the
 * labels and rebuilds the items. The first item holds the key and is disabled, so only later items
 * are editable. For example, "{TM,1,2}" with GridSpecLabels gives items "TM", "1" and "2",
 * labelled "proj:", "lat0:" and "lon0:".
 */
using System.Collections.Generic;
using System.Linq;

namespace ParametersBuilder
{
    public class VolatileValueArrayControl : ValueArrayControl
    {
        public Dictionary<string ,string[]> LabelsDict { get; private set; }

        private string _currentLabels;

        public string CurrentLabels
        {
            get { return _currentLabels; }
            set
            {
                _currentLabels = value;
                ClearValueArray();
                // An unknown key leaves ValueArray empty and LabelArray unchanged. The stored
                // pieces are reused only when their first piece matches the new key; choosing a
                // different key gives blank items instead.
                if (LabelsDict != null && LabelsDict.TryGetValue(_currentLabels, out string[] labels))
                {
                    this.LabelArray = labels;
                    if (_lastList != null && _lastList.Length != 0 && _lastList[0] == _currentLabels)
                    {
                        FillValueArray(_lastList);
                    }
                    else
                    {
                        AddEmptyValues();
                    }
                }
                RaisePropertyChanged("CurrentLabels");
            }
        }

        /// <summary>
        /// Last pieces passed to UpdateValueArray; empty input bypasses UpdateValueArray and leaves
        /// this as it was.
        /// </summary>
        private string[] _lastList;

        public VolatileValueArrayControl(string avValues, Dictionary<string, string[]> labelsDict) : base(avValues)
        {
            LabelsDict = labelsDict;
        }

        internal override ControlBase CreateCopy()
        {
            return new VolatileValueArrayControl(AvValues, LabelsDict);
        }

        /// <summary>
        /// Replaces direct item building: items are built by the CurrentLabels setter, which needs
        /// _lastList stored first.
        /// </summary>
        protected override void UpdateValueArray(string[] list)
        {
            _lastList = list;
            if (list == null || list.Length == 0)
            {
                return;
            }
            CurrentLabels = list[0];
        }

        /// <summary>
        /// Blank items for the current labels, the first prefilled with the key so that Value still
        /// carries the chosen label set.
        /// </summary>
        protected override void AddEmptyValues()
        {
            int i = 0;
            foreach (var l in LabelArray ?? new string[0])
            {
                var arVal = new ArrayParValueWithEnabling { Value = string.Empty, Label = l, Enabled = i>0 };
                if(i == 0)
                {
                    arVal.Value = CurrentLabels;
                }
                arVal.PropertyChanged += Val_PropertyChanged;
                this.ValueArray.Add(arVal);
                i++;
            }
        }

        protected override void FillValueArray(string[] list)
        {
            for (int i = 0; i < list.Count(); i++)
            {
                ArrayParValueWithEnabling arVal = new ArrayParValueWithEnabling()
                {
                    Value = list[i].Trim(),
                    Label = LabelArray != null && i < LabelArray.Length ? LabelArray[i] + ":" : "Value " + i,
                    Enabled = i>0
                };
                arVal.PropertyChanged += Val_PropertyChanged;
                this.ValueArray.Add(arVal);
            }
        }

    }
}
