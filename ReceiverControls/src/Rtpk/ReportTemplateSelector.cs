/*
 * Chooses a report template for each JSON property by the token type of its value. Float values
 * get Level1_Float, arrays get Level1_Array, nested objects get Level2, and anything else
 * (integers, strings, booleans, null) gets Level1. When the item is not a JProperty or the
 * container is not a FrameworkElement, it returns null.
 */
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ReceiverControls.Rtpk
{
  public class ReportTemplateSelector :	DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			var element = container as FrameworkElement;
      if (element == null || !(item is JProperty))
        return null;

      var prop = item as JProperty;

      if (prop.Value.Type == Newtonsoft.Json.Linq.JTokenType.Float)
        return element.FindResource("Level1_Float") as DataTemplate;

      if (prop.Value.Type == Newtonsoft.Json.Linq.JTokenType.Array)
        return element.FindResource("Level1_Array") as DataTemplate;

      if (prop.Value.Type == Newtonsoft.Json.Linq.JTokenType.Object)
        return element.FindResource("Level2") as DataTemplate;
      return element.FindResource("Level1") as DataTemplate;
		}
	}
}
