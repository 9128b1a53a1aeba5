/*
 * Chooses a template for an AllBoolValues item from its Access level.
 */
using System.Windows;
using System.Windows.Controls;

namespace ParametersBuilder.Selecters
{
    public class AllCheckboxTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item,
            DependencyObject container)
        {

            var ctrl = container as FrameworkElement;

            // Without a FrameworkElement container there is nowhere to look up resources, so no
            // template is selected.
            if (ctrl == null) return null;

            var booleanHelper = item as AllBoolValues;
            
            if (booleanHelper == null) return ctrl.FindResource("DefaultCheckBoxTemplate") as DataTemplate;

            // Only Rw gives the active checkbox; R, W and Hidden all use the read-only template.
            return booleanHelper.Access == Access.Rw
                    ? ctrl.FindResource("ActiveAllCheckBox") as DataTemplate
                    : ctrl.FindResource("ReadOnlyAllCheckBox") as DataTemplate;
        }
    }
}
