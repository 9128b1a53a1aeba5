/*
 * Two controls that show a list-valued receiver parameter together with one "all" checkbox held in
 * an AllBoolValues object. AgreggatedControl works from the raw text: it maps a list made only of
 * "0" entries to false, one made only of "~0" entries to true, and anything else to undecided.
 * YNSatArrayControl keeps one BooleanHelper per satellite number in BoolValues and keeps them in
 * step with the aggregate in both directions. The EditedFromCollection flags mark changes made by
 * the code itself, so these changes do not set IsChanged or start another recompute.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Gnss.Greis;

namespace ParametersBuilder
{
    public class AgreggatedControl : ControlBase, IAggregateControl
    {
        public AllBoolValues AggregateValue { get;  private set; } = new AllBoolValues();

        /// <summary>
        /// Copies the current Access and Enabled into the aggregate once, so call it after those
        /// are set. Later changes to them are not passed on here, and All changes are routed to
        /// UpdateBoolValues.
        /// </summary>
        public void Init()
        {
            AggregateValue.Access = Access;
            AggregateValue.Enabled = Enabled;
            AggregateValue.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "All")
                {
                    UpdateBoolValues(AggregateValue.All);
                }
            };
        }

        /// <summary>
        /// Null for null or empty text; otherwise braces and CRLF are removed and the text is split
        /// on commas, so "{0,~0}" gives ["0","~0"] and "{}" gives [""].
        /// </summary>
        private string[] ValueList => string.IsNullOrEmpty(_value) ? null : _value.Trim('{', '}').Replace("\r\n", "").Split(',');

        public override string Value
        {
            get
            {
                // When the aggregate is decided, the whole list is reported as a single "y" or
                // "n". Otherwise the stored text is returned unchanged.
                return AggregateValue.All == true ? "y" :
                    AggregateValue.All == false ? "n" : 
                        _value;
            }
            set
            {
                // A value written here counts as unchanged; only a later edit of the checkbox
                // through UpdateBoolValues sets IsChanged.
                _value = value;
                IsChanged = false;
                UpdateAllValue();
                RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// The flag must be raised before All is assigned and lowered afterwards, so that the
        /// resulting PropertyChanged reaches UpdateBoolValues and is ignored instead of marking the
        /// control as changed.
        /// </summary>
        private void UpdateAllValue()
        {
            AggregateValue.EditedFromCollection = true;
            AggregateValue.All = GetAll();
            AggregateValue.EditedFromCollection = false;
        }

        /// <summary>
        /// "{0,0}" gives false, "{~0,~0}" gives true, and "{0,~0}" or "{}" gives null, because [""]
        /// matches neither test.
        /// </summary>
        private bool? GetAll()
        {
            if(ValueList == null)
                return null;
            if (ValueList.All(v => v == "0"))
                return false;
            return ValueList.All(v => v == "~0") ? (bool?)true : null;
        }


        /// <summary>
        /// Runs only for edits that did not come from UpdateAllValue. An undecided state chosen in
        /// the view is turned into false, which raises All again and passes through here a second
        /// time.
        /// </summary>
        private void UpdateBoolValues(bool? val)
        {
            if(AggregateValue.EditedFromCollection)
                return;

            IsChanged = true;

            if (!val.HasValue)
            {
                AggregateValue.All = false;
            }
        }

        public override IGreisCommand GetPrintCommand()
        {
            return new GreisCommand(GreisCommandType.Empty, Name, Name,"","") { IsList = true };
        }
    }

    public class YNSatArrayControl : YNArrayControl, IAggregateControl
    {
        public AllBoolValues AggregateValue { get; private set; } = new AllBoolValues();
        /// <summary>
        /// Satellite numbers in the order they were parsed; ListParse uses this order to match
        /// positional flags.
        /// </summary>
        private int[] _satNumbers;
        private bool _enabled = true;
        private string _label = string.Empty;

        /// <summary>
        /// Besides the aggregate hookup, each BooleanHelper added to BoolValues afterwards is wired
        /// to Val_PropertyChanged and unwired on removal. Items already present before Init, or
        /// changed through Replace or Reset, are not wired here.
        /// </summary>
        public void Init()
        {
            AggregateValue.Access = Access;
            AggregateValue.Enabled = Enabled;
            AggregateValue.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "All")
                {
                    UpdateBoolValues(AggregateValue.All);
                }
            };

            BoolValues.CollectionChanged += (s, e) =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (INotifyPropertyChanged item in e.NewItems)
                        {
                            item.PropertyChanged += Val_PropertyChanged;
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (INotifyPropertyChanged item in e.OldItems)
                        {
                            item.PropertyChanged -= Val_PropertyChanged;
                        }
                        break;
                }
            };
            Label = string.Empty;
        }
        
        private void UpdateAllValue()
        {
            AggregateValue.EditedFromCollection = true;
            AggregateValue.All = GetAll();
            AggregateValue.EditedFromCollection = false;
        }

        /// <summary>
        /// Both tests pass on an empty collection, and the first one returns false. For example,
        /// [true,false] gives null and [true,true] gives true.
        /// </summary>
        private bool? GetAll()
        {
            if (BoolValues == null) return null;
            if (BoolValues.All(v => v.Value == false)) return false;
            if (BoolValues.All(v => v.Value == true)) return true;
            return null;
        }
        

        private void UpdateBoolValues(bool? val)
        {
            if (AggregateValue.EditedFromCollection)
                return;
            
            // If every item already agrees, the aggregate is flipped to the opposite state: with
            // all items true it becomes false, which then clears every item.
            if (!val.HasValue) //If checkbox set to something val!=null, else uncheck checkbox then recheck
            {
                bool? setVal = GetAll();
                if (setVal.HasValue)
                {
                    AggregateValue.All = !setVal.Value;
                }
            }
            else
            {
                // Only items that differ are written. Each is flagged first, so
                // Val_PropertyChanged does not recompute the aggregate once per item.
                foreach (var b in BoolValues.Where(b => b.Value != (bool) val))
                {
                    b.EditedFromCollection = true;
                    b.Value = (bool) val;
                }
            }
        }

        public string Sig
        {
            get
            {
                // A name with no '/' gives -1, so Substring(0) returns the whole name; "/par/a/b"
                // gives "b".
                var i = Name.LastIndexOf("/");
                return i < Name.Length ? Name.Substring(i + 1) : Name;
            }
        }
        
        /// <summary>
        /// Reads the base class label, not the _label field behind this class's Label override. For
        /// example, "Glonass" gives "glon".
        /// </summary>
        public string LabelShort => base.Label.Length > 3 ? base.Label.Substring(0, 4).ToLower() : base.Label;
        
        public int[] SatNumbers
        {
            get { return _satNumbers; }
            set
            {
                _satNumbers = value;
                RaisePropertyChanged("SatNumbers");
            }
        }
        
        public override string Value
        {
            get
            {
                return AggregateValue.All.HasValue
                    ? AggregateValue.All.Value ? "y" : "n"
                    : "{" + string.Join(",", BoolValues.Select(b => b.Value ? "y" : "n").ToList()) + "}";
            }
            set
            {
                // Null or empty text clears SatNumbers, so no positional flags are applied. Text
                // containing '=' keeps only what follows the first '=', and its items are read as
                // "number=flag" pairs.
                var valueNoCommad = value ?? string.Empty;
                if (string.IsNullOrEmpty(value))
                {
                    SatNumbers = new int[0];
                }
                else if (value.Contains("="))
                {
                    valueNoCommad = value.Substring(value.IndexOf('=') + 1);
                }
                var list = valueNoCommad.Trim('{', '}').Replace("\r\n", "").Split(',');

                if (value != null && value.Contains("="))
                    ListOnParse(list);
                else
                    ListParse(list);

                // A parsed value counts as unchanged, so only later edits are saved.
                IsChanged = false;
                AfterSetValue();
            }
        }

        public override bool Enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                RaisePropertyChanged("Enabled");
                AggregateValue.Enabled = value;
                // Turning the control off also forces the aggregate to false, which through
                // UpdateBoolValues clears every item.
                if (!_enabled)
                {
                    AggregateValue.All = false;
                }
            }
        }
        
        public override string Label
        { 
            get => _label;
            set
            {
                _label = value;
                RaisePropertyChanged("Label");
            }
        }
        
        /// <summary>
        /// "12=y" sets satellite 12 to true. Items that do not split into exactly two parts, or
        /// whose number does not parse, are skipped. SatNumbers is then rebuilt from all of
        /// BoolValues, including entries this text did not mention.
        /// </summary>
        private void ListOnParse(IEnumerable<string> list)
        {
            foreach (var item in list)
            {
                var pair = item.Split('=');
                if (pair.Length == 2)
                {
                    int satNum;
                    if (int.TryParse(pair[0], out satNum))
                    {
                        UpdateList(satNum, pair[1] == "y");
                    }
                }
            }
            SatNumbers = BoolValues.Select(b => b.Number).ToArray();
        }

        /// <summary>
        /// Flags are matched by position: with SatNumbers [3,5] and ["y","n","y"], 3 is set true, 5
        /// false, and the third flag is ignored.
        /// </summary>
        private void ListParse(string[] list)
        {
            var i = 0;
            foreach (var item in list)
            {
                if (SatNumbers.Length > i)
                    UpdateList(SatNumbers[i++], item == "y");
            }
        }
        
        /// <summary>
        /// An unknown number adds a new helper, which the CollectionChanged handler from Init wires
        /// to Val_PropertyChanged. A known number with a different value is flagged as edited by
        /// the code, so it neither recomputes the aggregate nor counts as a user change.
        /// </summary>
        private void UpdateList(int num, bool val)
        {
            var lval = BoolValues.FirstOrDefault(b => b.Number == num);
            if (lval == null)
            {
                var bm = new BooleanHelper
                {
                    Value = val,
                    Number = num,
                    IsChanged = false,
                    Access = Access,
                    Enabled = Enabled
                };
                BoolValues.Add(bm);
            }
            else if (lval.Value != val)
            {
                lval.EditedFromCollection = true;
                lval.Value = val;
                lval.IsChanged = false;
                lval.Enabled = Enabled;
            }
        }

        protected override void Val_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.Val_PropertyChanged(sender, e);
            var value = sender as BooleanHelper;
            if (value == null)
                return;
            // The flag is consumed by the first notification after a code-driven write, so the
            // next user edit recomputes the aggregate again.
            if (value.EditedFromCollection)
            {
                value.EditedFromCollection = false;
                return;
            }
            UpdateAllValue();
        }
        
        /// <summary>
        /// The aggregate is recomputed once after parsing, not once per item.
        /// </summary>
        private void AfterSetValue()
        {
            RaisePropertyChanged("Value");
            RaisePropertyChanged("BoolValues");
            UpdateAllValue();
        }

        public override IGreisCommand[] GetSaveCommand()
        {
            // A decided aggregate is saved through the base class as a single value ("y" or "n"
            // from Value), so the per-item flags are only cleared.
            if (AggregateValue.All != null)
            {
                foreach (var v in BoolValues.Where(v => v.IsChanged))
                {
                    v.IsChanged = false;
                    v.EditedFromCollection = false;
                }
                return base.GetSaveCommand();
            }

            var commands = new List<GreisCommand>();
            foreach (var v in BoolValues.Where(v => v.IsChanged))
            {
                // Mixed state: one Set command per changed item, addressed as Name plus "/" plus
                // the satellite number, with value "y" or "n".
                var sv = Name + "/" + v.Number;
                commands.Add(new GreisCommand(GreisCommandType.Set, sv, sv, v.Value ? "y" : "n", ""));
                v.IsChanged = false;
                v.EditedFromCollection = false;
            }
            IsChanged = false;
            return commands.ToArray();
        }
        
        public override IGreisCommand GetPrintCommand()
        {
            // While no satellite numbers are known, a List command is issued so the reply supplies
            // "number=flag" pairs for ListOnParse.
            return (SatNumbers == null || SatNumbers.Length == 0) ? new GreisCommand(GreisCommandType.List, Name, Name, "", "") { IsList = true } : base.GetPrintCommand();
        }

    }
}
