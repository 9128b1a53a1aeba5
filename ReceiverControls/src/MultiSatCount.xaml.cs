using System.Windows;
using System.Windows.Controls;

namespace ReceiverControls
{
    /// <summary>
    /// Логика взаимодействия для MultiSatCount.xaml
    /// </summary>
    public partial class MultiSatCount
    {
        public MultiSatCount()
        {
            // The view and its bindings are declared entirely in the XAML.
            InitializeComponent();
        }
    }
}
