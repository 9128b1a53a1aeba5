/*
 * Two binding converters and a message tree control. One converter turns any value whose text
 * parses as a bool into one of two color strings, and the other blanks out a value whose text is
 * "0". GreisMsgsTrV exposes the message catalogue for XAML binding and keeps the last message list
 * passed to RefreshTree. Whenever a message button is visible, it checks the button's caption
 * against that list and raises a Click on the button when the caption matches a message ID.
 * Because of this check, RefreshTree is expected to run before message buttons appear.
 */
using Gnss;
using Gnss.Messages;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ReceiverControls.MsgOut
{
  public  class BoolToColorConverter : IValueConverter
  {
    public object Convert(object value, Type targetType,
        object parameter, CultureInfo culture)
    {
      bool isMatched;
      // The value is parsed from its text, so a bool or a string such as "True" or "false" is
      // accepted; null or any other text falls through to the second color.
      if (value != null &&
                Boolean.TryParse(value.ToString(), out isMatched))
      {
        // True gives the first color string, and false gives the same string as the fallback.
        return isMatched ? "#FF1E93D5" : "#FFF7F7F7";

      }
      return "#FFF7F7F7";
    }

    public object ConvertBack(object value, Type targetType,
        object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }

  public class ZeroToEmptyString : IValueConverter
  {
    public object Convert(object value, Type targetType,
        object parameter, CultureInfo culture)
    {
      // The test uses the text form, so an int 0 shows as blank while 10 or "00" passes through
      // unchanged.
      if (value != null && value.ToString() == "0")
      {
        return "";

      }
      return value;
    }

    public object ConvertBack(object value, Type targetType,
        object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }

  /// <summary>
  /// Логика взаимодействия для GreisMsgsTrV.xaml
  /// </summary>
  public partial class GreisMsgsTrV : UserControl
  {
    private IEnumerable<OutMsg> _messages;

    public Dictionary<MessageType, Dictionary<MessageGroup,Dictionary<string,string>>> GreisMessagesDict { get; private set; }
    public GreisMsgsTrV()
    {
      // This is set before InitializeComponent because the property raises no change notification,
      // so XAML bindings only see a value that is already present when they load.
      GreisMessagesDict = MessagesDict.AllMessages;
      InitializeComponent();
    }

    public void RefreshTree(IEnumerable<OutMsg> messages)
    {
      _messages = messages;    
    }

    private void msgBut_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      var but =sender as Button; 
      if (but == null || !but.IsVisible)
        return;

      ButCheckWithMess(but);
    }

    /// <summary>
    /// LayoutUpdated fires on layout passes, so the match check runs again then as well as when
    /// visibility changes.
    /// </summary>
    private void msgBut_LayoutUpdated(object sender, EventArgs e)
    {

      var but = sender as Button;
      if (but == null || !but.IsVisible)
        return;

      ButCheckWithMess(but);
    }

    private void ButCheckWithMess(Button but)
    {
      // A caption like "[ABC]" is trimmed to "ABC" and compared with each MsgID; a match raises
      // ClickEvent as if the user had clicked, and no match does nothing.
      if (_messages.Any((m) => m.MsgID == but.Content.ToString().Trim('[', ']')))
        but.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
    }
  }
}
