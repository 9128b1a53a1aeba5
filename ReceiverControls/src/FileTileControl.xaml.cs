/*
 * Code-behind whose only shown work is loading the control's XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace ReceiverControls
{
  public partial class FileTileControl 
  {
    public FileTileControl()
    {
      InitializeComponent();
    }
  }
}
