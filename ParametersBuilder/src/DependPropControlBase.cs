using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using NetFwBase;

namespace ParametersBuilder
{
    /// <summary>
    /// Sets properties of a dependent control (AvailableValues, Enabled, Value, Visibility, ...)
    /// from the main control's value, through each property's value maps.
    /// </summary>
    public class DependPropControlBase : DependentControlBase
    {
        private readonly DependPropItem _item;

        public DependPropControlBase(DependPropItem dependPropItem)
            : base(dependPropItem)
        {
            _item = dependPropItem;
        }

        /// <summary>
        /// A main value listed in a property's map gives that property the mapped values; a value
        /// in no map leaves the property as it is.
        /// </summary>
        public override void MainPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
                return;
            var main = sender as ControlBase;
            if (main == null || ControlBase == null || _item.DependProps == null)
                return;

            foreach (var prop in _item.DependProps)
            {
                var map = prop.ValueMaps?.FirstOrDefault(m => m.MainValue.Contains(main.Value));
                if (map != null)
                    SetProperty(prop.Name, map.DependValue);
            }
        }

        private void SetProperty(string name, List<string> values)
        {
            var property = ControlBase.GetType().GetProperty(name);
            if (property == null || !property.CanWrite)
                return;
            object value;
            if (property.PropertyType == typeof(List<string>))
                value = new List<string>(values);
            else if (property.PropertyType == typeof(string))
                value = values.FirstOrDefault();
            else if (property.PropertyType == typeof(bool) && bool.TryParse(values.FirstOrDefault(), out var flag))
                value = flag;
            else if (property.PropertyType == typeof(Visibility) && Enum.TryParse(values.FirstOrDefault(), true, out Visibility visibility))
                value = visibility;
            else
                return;
            property.SetValue(ControlBase, value);
        }
    }
}
