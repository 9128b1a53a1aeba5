/*
 * Shows one frequency template in a ComboBox's selection box and another for dropdown entries.
 */
using System.Windows;
using System.Windows.Controls;
namespace ParametersBuilder.Selecters
{
    public class FreqTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item,System.Windows.DependencyObject container)
        {
            
           var presenter = (ContentPresenter)container;

           // The selection box presenter's TemplatedParent is the ComboBox itself, while dropdown
           // entries are templated by ComboBoxItem.
           return ((ContentPresenter)container).TemplatedParent is ComboBox ? (DataTemplate)presenter.FindResource("FreqSelected") : (DataTemplate)presenter.FindResource("FreqInList");
        }
    }
}
