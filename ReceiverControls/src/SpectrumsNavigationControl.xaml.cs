using System.Globalization;
using System.Windows;
using GnssSpectraControls;

namespace ReceiverControls
{
    /// <summary>
    /// First/previous/next/last buttons over the saved spectra of a folder, with the current
    /// position ("3 / 10"). ModemSpectraControl hands it the view model's navigation.
    /// </summary>
    public partial class SpectrumsNavigationControl
    {
        private INavigatable _navigation;

        public SpectrumsNavigationControl()
        {
            InitializeComponent();
            UpdateState();
        }

        /// <summary>
        /// Replaces the list stepped through; nothing is loaded until a button is pressed.
        /// </summary>
        public void Init(INavigatable navigation)
        {
            _navigation = navigation;
            UpdateState();
        }

        /// <summary>
        /// Steps through the saved spectra of the model's folder, made again; the bar is shown
        /// only when there are any.
        /// </summary>
        public void Show(SpectraViewModelBase specModel)
        {
            specModel.SetNewCashNavigation();
            if (specModel.Navigation == null) return;
            Init(specModel.Navigation);
            Visibility = specModel.Navigation.Count() == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        private void FirstClick(object sender, RoutedEventArgs e)
        {
            _navigation?.LoadFirst();
            UpdateState();
        }

        private void PreviousClick(object sender, RoutedEventArgs e)
        {
            _navigation?.LoadPrevious();
            UpdateState();
        }

        private void NextClick(object sender, RoutedEventArgs e)
        {
            _navigation?.LoadNext();
            UpdateState();
        }

        private void LastClick(object sender, RoutedEventArgs e)
        {
            _navigation?.LoadLast();
            UpdateState();
        }

        /// <summary>
        /// Numbers are shown from 1; "- / n" while nothing is loaded.
        /// </summary>
        private void UpdateState()
        {
            var count = _navigation?.Count() ?? 0;
            var current = _navigation?.CurrentNumber() ?? -1;
            position.Text = (current < 0 ? "-" : (current + 1).ToString(CultureInfo.CurrentCulture))
                + " / " + count.ToString(CultureInfo.CurrentCulture);

            firstBut.IsEnabled = count > 0 && !_navigation.IsFirst();
            previousBut.IsEnabled = count > 0 && current > 0;
            nextBut.IsEnabled = count > 0 && !_navigation.IsLast();
            lastBut.IsEnabled = count > 0 && !_navigation.IsLast();
        }
    }
}
