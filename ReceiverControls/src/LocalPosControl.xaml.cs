/*
 * Code-behind whose only shown work is loading the control's XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace ReceiverControls
{
  public partial class LocalPosControl 
  {
    public LocalPosControl()
    {
      InitializeComponent();
    }    
  }
}
