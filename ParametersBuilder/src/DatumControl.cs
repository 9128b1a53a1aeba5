using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace ParametersBuilder
{
    /// <summary>
    /// The datum group: the user datum parameters (paths with "/user") are shown only while the
    /// datum choice is "USER".
    /// </summary>
    public class DatumControl : ControlContainer
    {
        private const string UserDatum = "USER";
        private ControlBase _datum;

        public void Init(IControlContainer container)
        {
            Label = container.Label;
            Items = container.Items;
            ItemsSource = container.Items;
            Style = container.Style;
            Content = this;

            _datum = container.GetControls().Values.FirstOrDefault(c => c.ParType == "datum_id");
            if (_datum == null)
                return;
            _datum.PropertyChanged += DatumPropertyChanged;
            ShowUserDatum();
        }

        private void DatumPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
                ShowUserDatum();
        }

        private void ShowUserDatum()
        {
            var visibility = _datum.Value == UserDatum ? Visibility.Visible : Visibility.Collapsed;
            foreach (var control in GetControls().Values.Where(c => c != _datum && c.Name.Contains("/user")))
                control.Visibility = visibility;
        }
    }
}
