/*
 * Toolbar for dynamic radio spectra whose commands are RoutedCommands declared in its resources.
 * The constructor binds each command, always enabled, to Execute under its resource key. Execute
 * then runs delete, delete-all, plot saving, or mean and max display on the
 * DynRadioSpectraViewModel found in DataContext. NavigateUpdate is raised after files are deleted.
 */
namespace SpectraControls
{
	#region Using directives

	using System;
	using System.Windows.Input;

	using AuxControls;

	using GnssSpectraControls;

	#endregion

	public partial class RadioSpecToolbar
	{
		public event EventHandler NavigateUpdate;

		public RadioSpecToolbar()
        {
            InitializeComponent();
			
			// Resources that are not RoutedCommands are ignored; for commands, the key string
			// later chooses the action in Execute.
			foreach (Object k in Resources.Keys)
			{
				var cmd = Resources[k] as RoutedCommand;
				if (cmd == null) continue;
				
				// Held in a local so that each binding's handler keeps its own key.
				var keyStr = k.ToString();

				// This is an instance binding added each time a toolbar is built, so each toolbar
				// handles its own commands. Each one reads the DataContext of the toolbar that raised
				// the command.
				CommandBindings.Add(new CommandBinding(cmd,
					delegate(Object s, ExecutedRoutedEventArgs e)
					{
						Execute(keyStr, e);
					},
					delegate(Object s, CanExecuteRoutedEventArgs e)
					{
						e.CanExecute = true;
					}));
			}
        }

        void Execute(string key, ExecutedRoutedEventArgs e)
		{
			// If DataContext holds any other type, every command does nothing.
			var m = DataContext as DynRadioSpectraViewModel;
			if (m == null) return;
			// Any failure is discarded, including a non-bool parameter on the show commands;
			// unknown keys fall through the switch without effect.
			try
			{
				switch (key)
				{
					case "cmdRemove":
						Delete(m);
						break;
					case "cmdRemoveAll":
						DeleteAll(m);
						break;
					case "cmdSavePlots":
						SavePlots(m);
						break;
					case "cmdShowMean":
						ShowMean(m, (bool)e.Parameter);
						break;
					case "cmdShowMax":
						ShowMax(m, (bool)e.Parameter);
						break;
				}
			}
			catch (Exception)
			{}
		}

		public void Delete(SpectraViewModelBase model)
        {
            string filePath = model.FilePath;
            if(string.IsNullOrEmpty(filePath)) return;

            // Nothing changes if the user declines; the model is cleared only when it has no
            // navigation.
            if(UIUtilities.DeleteFileWithConfirmation(filePath) == false) return;
            if(model.Navigation == null) model.ClearAll();

            // Raised with a null sender and null arguments.
            NavigateUpdate?.Invoke(null, null);
        }

        public void DeleteAll(SpectraViewModelBase model)
        {
            // Requires a navigation with a current path; the spectrum folder's own name is shown
            // in the confirmation.
            if (model.Navigation == null || model.Navigation.CurrentPath() == null) {return;}

            if (UIUtilities.DeleteAllFilesWithConfirmation(model.SpectrumFolder,
                System.IO.Path.GetFileName(model.SpectrumFolder)) == false) return;

            model.ClearAll();

            NavigateUpdate?.Invoke(null, null);
        }

        public void SavePlots(SpectraViewModelBase model)
        {
            string header = model.GetSaveToName();
            // An empty save name falls back to radio_spectra for the file path, and the plots
            // themselves are saved with an empty header.
            if (string.IsNullOrEmpty(header)) header = "radio_spectra";
            var path = SpectraViewModel.GetPath(header);
            model.SavePlots(path, string.Empty);
        }

        private void ShowMean(DynRadioSpectraViewModel model, bool check)
        {
            model.ShowMean(check);
        }

        private void ShowMax(DynRadioSpectraViewModel model, bool check)
        {
            model.ShowMax(check);
        }

        private void RemoveAllBut_Click(object sender, System.Windows.RoutedEventArgs e)
        {

        }
	}
}
