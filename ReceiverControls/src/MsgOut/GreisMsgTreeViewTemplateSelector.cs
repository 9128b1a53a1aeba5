/*
 * Picks the template and the container style for top-level catalogue tree items, each an entry
 * mapping a message type to its groups. Both selectors cast the item straight to that pair type
 * and look up resources with FindResource from the container. A type with fewer than two groups
 * gets the "Level1_1" variant, and any other type gets "Level1".
 */
using Gnss;
using Gnss.Messages;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ReceiverControls.MsgOut
{
  public class MessGroupTemplateSelector : DataTemplateSelector
  {
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      var element = container as FrameworkElement;
      if (element == null)
        return null;
       var elem = (KeyValuePair<MessageType, Dictionary<MessageGroup, Dictionary<string, string>>>)item;
       // For example, a type with one group (or none) uses Level1_1, and one with three groups
       // uses Level1.
       if (elem.Value.Count < 2)
         return element.FindResource("Level1_1") as HierarchicalDataTemplate;

      return element.FindResource("Level1") as HierarchicalDataTemplate;
    }
  }

  public class MessGroupContainerSelector : StyleSelector
  {
    private Style styleToUse = null;
    public Style StyleToUse
    {
      get { return styleToUse; }
      set { styleToUse = value; }
    }

    public override Style SelectStyle(object item, DependencyObject container)
    {
      var element = container as FrameworkElement;
      if (element == null)
        return null;
      // The cast throws for any item that is not this pair type, so the tree must be bound to the
      // catalogue dictionary.
      var elem = (KeyValuePair<MessageType, Dictionary<MessageGroup, Dictionary<string, string>>>)item;
      if (elem.Value.Count < 2)
        return element.FindResource("Level1_1TreeViewItemContainerStyle") as Style;

      return element.FindResource("Level1TreeViewItemContainerStyle") as Style;
    }
  }
}
