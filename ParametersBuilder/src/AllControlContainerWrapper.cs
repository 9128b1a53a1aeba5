/*
 * Maps a parent tri-state All flag onto plain child controls whose Value holds on/off text,
 * plugging into the generic base wrapper. Children's Value notifications feed the parent, and a
 * parent value is written into each child as "y" or "n".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ParametersBuilder
{
    internal class AllControlContainerWrapper : AllControlContainerWrapperBase<ControlBase>
    {
        public AllControlContainerWrapper(IControlContainer container)
            : base(container)
        {
            PropName = "Value";
        }

        protected override void SubscribeAllControls(IEnumerable<ControlBase> controls)
        {
            foreach (ControlBase control in controls)
            {
                control.PropertyChanged += Value_PropertyChanged;
            }
        }

        protected override bool IsLast(IEnumerable<ControlBase> controls, object sender)
        {
            return (controls == null || controls.Count() == 0) || sender == controls.Last();
        }

        protected override bool? GetAllFromControl(IEnumerable<ControlBase> controls)
        {
            if (controls.Count() == 0)
                return false;

            IEnumerable<string> values = controls.Select(v => v.Value);
            
            // Both spellings count, so a mix such as ["on", "y"] reads as true, while ["y", "n"]
            // gives null.
            if (values.All(v => v == "y" || v == "on"))
                return true;

            if (values.All(v => v == "n" || v == "off"))
                return false;

            return null;
        }

        protected override void UpdateAllControl(IEnumerable<ControlBase> controls)
        {
            // This is computed before the loop because the loop overwrites the last control. All
            // always has a value here, since the base calls this only after checking HasValue. A
            // child holding "on" is rewritten to "y" when All is true.
            var lastMatched = controls.Last().Value == (AggregateValue.All.Value ? "y" : "n");
            foreach(var control in controls)
            {
                var val = AggregateValue.All.Value ? "y" : "n";
                if (control.Value != val)
                    control.Value = val;
            }

            // A last control that already matched raises no change event, so its echo is signalled here.
            if (lastMatched)
                Value_PropertyChanged(controls.Last(), new PropertyChangedEventArgs(PropName));
        }
    }
}
