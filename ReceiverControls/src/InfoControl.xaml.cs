/*
 * Loads the control's XAML layout and provides a double-click handler that copies the whole text
 * of the clicked text box to the clipboard.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ReceiverControls
{
  public partial class InfoControl 
  {
    public InfoControl()
    {
      InitializeComponent();
    }

    [SuppressMessage("ReSharper", "UnusedParameter.Local")]
    private void CopyOnDoubleClick(object sender, MouseButtonEventArgs e)
    {
      var tb = (TextBox)sender;
      if (tb != null)
      {
        Clipboard.SetText(tb.Text);
      }
    }
  }
}
