/*
 * Keeps a parent tri-state All flag in step with the All flags of child aggregate controls. It
 * supplies the child-specific steps that the generic base wrapper calls: subscribing to each
 * child's AggregateValue, combining their states, writing a new state down and recognising the
 * last child's echo.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ParametersBuilder
{
    internal class AllAggregateControlContainerWrapper : AllControlContainerWrapperBase<IAggregateControl>
    {
        public AllAggregateControlContainerWrapper(IControlContainer container) 
            : base (container)
        {
            PropName = "All";
        }

        protected override void SubscribeAllControls(IEnumerable<IAggregateControl> controls)
        {
            foreach (IAggregateControl control in controls)
            {
                control.AggregateValue.PropertyChanged += Value_PropertyChanged;
            }
        }

        protected override bool IsLast(IEnumerable<IAggregateControl> controls, object sender)
        {
            // An empty or null list counts as last, so the base wrapper is never left waiting. The
            // sender is compared with the last child's AggregateValue object, because that object
            // raises the event.
            return (controls == null || controls.Count() == 0) || sender == controls.Last().AggregateValue;
        }

        protected override bool? GetAllFromControl(IEnumerable<IAggregateControl> controls)
        {
            if (controls.Count() == 0)
                return false;

            var values = controls.Select(v => v.AggregateValue);

            // A disabled child makes both checks fail, so the result is null. For example, [true,
            // true] gives true and [true, false] gives null.
            if (values.All(v => v.Enabled && v.All == true))
                return true;

            if (values.All(v => v.Enabled && v.All == false))
                return false;

            return null;
        }

        protected override void UpdateAllControl(IEnumerable<IAggregateControl> controls)
        {
            if (controls.Count() == 0)
                return;

            var values = controls.Select(v => v.AggregateValue);

            var last = values.Last();
            bool lastWritten = false;
            // This filters on the child's AggregateValue.Enabled, which is separate from the
            // control-level Enabled that the base wrapper already filtered on.
            foreach (var enabledControl in values.Where(a => a.Enabled))
            {
                if (enabledControl.All != AggregateValue.All)
                {
                    enabledControl.All = AggregateValue.All;
                    if (enabledControl == last)
                        lastWritten = true;
                }
            }

            // The last child raises no notification when it is not written, so signal completion here.
            if (!lastWritten)
                Value_PropertyChanged(last, new PropertyChangedEventArgs(PropName));
        }
    }
}
