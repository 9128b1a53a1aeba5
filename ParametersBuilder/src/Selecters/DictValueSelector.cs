/*
 * Chooses the editor template for a RecordField from its Type, with the Label overriding it for
 * specific fields. Containers that are not a FrameworkElement, and items that are not a
 * RecordField, get no template.
 */
using System.Windows;
using System.Windows.Controls;
namespace ParametersBuilder.Selecters
{
    public class DictValueSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item,DependencyObject container)
        {
           var ctrl = container as FrameworkElement;

           if (ctrl == null) return null;

           var rec = item as RecordField;
           if (rec == null) return null;
            
           switch (rec.Type)
           {
                case "single" :
               // Only a "single" labelled latitude returns here; other singles break out to the
               // checks after the switch.
               if (rec.Label == "latitude")
               {
                   return ctrl.FindResource("RecordLatTemplate") as DataTemplate;
               }
               break;
                case "enum" :
                   return ctrl.FindResource("RecordComboBoxTemplate") as DataTemplate;;
                case "int" :
                    return ctrl.FindResource("RecordIntegerBoxTemplate") as DataTemplate;
                default:
                    // A format-details label takes priority over the length-based choice for any
                    // unlisted type.
                    if (rec.Label == "format-details")
                    {
                        return ctrl.FindResource("RecorFormatDetailsTemplate") as DataTemplate;;
                    }
                    // Any other type uses the length-limited box when Length is positive, for
                    // example 8, and the plain text box for 0 or less.
                    return rec.Length > 0 ? ctrl.FindResource("RecordTextLenghtBoxTemplate") as DataTemplate : ctrl.FindResource("RecordTextBoxTemplate") as DataTemplate;
            }
           // Only reachable from the "single" case, so longitude gets its own template and other
           // singles get the plain text box.
           if (rec.Label == "longitude")
           {
               return ctrl.FindResource("RecordLonTemplate") as DataTemplate;
           }
           return ctrl.FindResource("RecordTextBoxTemplate") as DataTemplate;
        }
    }
}
