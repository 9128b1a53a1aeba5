using System.Windows;

namespace NetView_Modem
{
    /// <summary>
    /// Entry point: builds the MainViewModel and shows the main window over it.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var vm = new Controllers.MainViewModel();
            var w = new MainWindow { DataContext = vm };
            MainWindow = w;
            w.Show();
        }
    }
}
