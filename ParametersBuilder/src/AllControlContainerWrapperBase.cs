/*
 * Generic two-way link between a parent All flag and a set of child controls. SubscribeDependent
 * must be called first to wire the child notifications and the parent's own notification. A parent
 * change is written down to the enabled children through UpdateAllControl, and _editedFromAll
 * stays raised so the children's echoes are ignored until the last one clears it. A child change
 * arriving outside that window recomputes the parent with EditedFromCollection set, so the parent
 * does not push that value back down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ParametersBuilder
{
    internal abstract class AllControlContainerWrapperBase<T> : ControlContainerWrapper, IAggregateControl
    {
        public AllBoolValues AggregateValue { get; private set; } = new AllBoolValues();
        /// <summary>
        /// True from the moment a parent value is written down until the echo from the last enabled
        /// child is seen.
        /// </summary>
        private bool _editedFromAll = false;
        private const string _aggrPropName = "All";

        protected string PropName { get; set; }

        protected abstract bool? GetAllFromControl(IEnumerable<T> controls);
        protected abstract void UpdateAllControl(IEnumerable<T> controls);
        protected abstract void SubscribeAllControls(IEnumerable<T> controls);
        protected abstract bool IsLast(IEnumerable<T> controls, object sender);

        public AllControlContainerWrapperBase(IControlContainer container)
            : base(container)
        { }

        public void SubscribeDependent()
        {
            var controls = GetControls();
            if (controls != null)
            {
                SubscribeAllControls(controls.Values.Cast<T>());
            }
            AggregateValue.PropertyChanged += AggregateValue_PropertyChanged;
        }

        /// <summary>
        /// Returns null when the container has no controls; otherwise returns only the controls
        /// whose Enabled is true, cast to the element type.
        /// </summary>
        private IEnumerable<T> GetEnabledControls<T>()
        {
            var controls = GetControls();
            return controls == null
                ? null
                : controls.Values.Where(c => c.Enabled).Cast<T>();
        }

        private void AggregateValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == _aggrPropName)
            {
                if (AggregateValue.EditedFromCollection)
                {
                    AggregateValue.EditedFromCollection = false;
                    return;
                }

                // Реакция на изменение агрегата
                // при изменении обнуленного/будущего агрегата - вставляем false
                if (!AggregateValue.All.HasValue)
                {
                    // Setting false re-enters this handler synchronously with a value, so a
                    // cleared parent ends up switching all enabled children off.
                    AggregateValue.All = false;
                    return;
                }

                var enabledControls = GetEnabledControls<T>();
                if (enabledControls == null || enabledControls.Count() <= 0)
                    return;

                UpdateDependent(enabledControls);
            }
        }

        protected void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PropName)
            {
                var enabledControls = GetEnabledControls<T>();
                if (enabledControls == null)
                    return;

                // реакция на промежуточные изменения у дочерних элементов
                if (_editedFromAll)
                {
                    // последний элемент повторно эхом проходится по ветке
                    if (enabledControls.Count() == 0 || IsLast(enabledControls, sender))
                    {
                        _editedFromAll = false;
                    }
                }
                else if (enabledControls.Count() > 0)
                {
                    // This must be set before All, because the All setter fires the parent handler
                    // at once and that handler consumes this flag.
                    AggregateValue.EditedFromCollection = true;
                    AggregateValue.All = GetAll(enabledControls);
                }
            }
        }

        public bool? GetAll(IEnumerable<T> controls)
        {
            return controls == null
                ? new bool?()
                : GetAllFromControl(controls);
        }

        private void UpdateDependent(IEnumerable<T> controls)
        {
            if (controls == null || !AggregateValue.All.HasValue)
                return;

            _editedFromAll = true;
            UpdateAllControl(controls);
        }
    }
}
