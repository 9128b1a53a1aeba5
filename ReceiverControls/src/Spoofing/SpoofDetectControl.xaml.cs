/*
 * Code-behind for a WPF control that runs spoof detection on the IGnssViewModel it finds in
 * DataContext and keeps that model's spoof parameters fresh. The constructor binds every
 * RoutedCommand in Resources to Execute, keyed by its resource key. Execute starts or stops
 * detection and reports the outcome through the model's Start/Finish methods. One
 * CancellationTokenSource field holds the current refresh run. Load and each command start it, and
 * unload and each command stop it. Each checkbox and combo handler sends one setting and rereads
 * the parameters only when the returned error text is empty.
 */
namespace ReceiverControls.Spoofing
{
	using System;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using DorvoTor.Enums;
	using NetInterfaces;
	using Utilities;
	using Controllers;
	using Controllers.Receiver;
	using Converters;

	public partial class SpoofDetectControl
	{
		/// <summary>
		/// Token source of the refresh run now in progress; StartUpdate replaces it, StopUpdate
		/// cancels it, and it stays null until the first start.
		/// </summary>
		private CancellationTokenSource _concelationTokenSourceSpoofUpdate;

		public SpoofDetectControl()
		{
			this.InitializeComponent();
			// Only resources that are RoutedCommands get a binding; the resource key later decides
			// in Execute which branch runs, so renaming a key in XAML changes behaviour.
			foreach (var key in this.Resources.Keys)
			{
				var command = this.Resources[key] as RoutedCommand;
				if (command == null)
				{
					continue;
				}

				// The key is copied into a per-iteration string so each lambda carries its own
				// command name ("cmdStart" or "cmdStop").
				string keyStr = key.ToString();
				this.CommandBindings.Add(
					new CommandBinding(
						command,
						async (s, e) => { await this.Execute(keyStr, e); },
						(s, e) => { e.CanExecute = true; }));
			}
		}

		private async Task Execute(string key, ExecutedRoutedEventArgs e)
		{
			var model = this.DataContext as IGnssViewModel; 
			if (model == null)
			{
				return;
			}

			// A command is refused only when the model is neither connected nor locked; either one
			// alone is enough to go on.
			if (!model.Connected && !model.HasLocked)
			{
				model.StartError(LocalResources.Properties.Resources.NotConnectionsString);
				return;
			}

			model.ClearAction();

			var operationResult = OperationResult.Success;
			// Refresh is stopped for the length of the command and restarted in finally with a 5 s
			// period, on every path including the unknown-key return and exceptions.
			this.StopUpdate();
			try
			{
				switch (key)
				{
					case "cmdStart":
						{
							operationResult = await this.StartSpoofDetect(model);
							break;
						}

					case "cmdStop":
						{
							operationResult = await this.StopSpoofDetect(model);
							break;
						}
					default:
						{
							return;
						}
				}

				// A cancelled operation goes to FinishCancel instead of FinishAction, so the two
				// report paths never both run.
				if (operationResult == OperationResult.Cancel)
				{
					model.FinishCancel();
					return;
				}

				model.FinishAction(operationResult);
			}
			catch (Exception ex)
			{
				model.FinishError(ex.Message);
				Logger.TraceError(ex);
			}
			finally
			{
				// DataContext is read again here rather than reusing model, so refresh restarts on
				// whatever context the control has after the awaits.
				var vm = this.DataContext as IGnssViewModel;
				if (vm != null)
				{
					this.StartUpdate(vm, TimeSpan.FromSeconds(5));
				}
			}
		}

		/// <summary>
		/// Clears the grid, refuses with an Error result when the parameters carry error text or
		/// SpoofMode is off, then starts detection and marks the action.
		/// </summary>
		private async Task<OperationResult> StartSpoofDetect(IGnssViewModel model)
		{
			this.table.Clear();

			if (!string.IsNullOrEmpty(model.SpoofParams.Error))
			{
				model.FinishError(model.SpoofParams.Error);
				return OperationResult.Error;
			}

			if (!model.SpoofParams.SpoofMode)
			{
				model.FinishError("Mode Error");
				return OperationResult.Error;
			}

			// The table is attached as message sink before detection starts, so incoming messages
			// go to this control's grid.
			model.SpoofProcessor.MessageProcessor = this.table;
			await model.StartSpoofDetect();
			model.StartAction(ReceiverAction.StartSpoofDetect);
			return OperationResult.Success;
		}

		private async Task<OperationResult> StopSpoofDetect(IGnssViewModel model)
		{
			await model.StopSpoofDetect();
			model.ClearAction();
			return OperationResult.Success;
		}

		/// <summary>
		/// Reads the parameters, re-attaches the grid if the processor is already running
		/// (detection survives the control being reloaded), then starts refresh.
		/// </summary>
		private async Task Load(IGnssViewModel model)
		{
			await model.InitSpoofParams();
			if (model.SpoofProcessor.IsProcessing)
			{
				model.SpoofProcessor.MessageProcessor = this.table;
			}

			this.StartUpdate(model, TimeSpan.FromSeconds(5));
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// A hidden control does not load, so no refresh starts for it.
			if (!this.IsVisible)
			{
				return;
			}

			var model = this.DataContext as IGnssViewModel;
			if (model == null)
			{
				return;
			}

			this.Load(model);
		}

		private async void Mode_Checked(object sender, RoutedEventArgs e)
		{
			var model = this.DataContext as IGnssViewModel;
			if (model == null)
			{
				return;
			}

			// An indeterminate checkbox (IsChecked null) sends nothing; the Click handlers below
			// instead treat null as false.
			var cb = sender as CheckBox;
			if (cb == null || cb.IsChecked == null)
			{
				return;
			}

			try
			{
				// The returned text is kept on SpoofProcessor.Error; exceptions are only logged,
				// so the checkbox may stay out of step with the device.
				model.SpoofProcessor.Error = await model.SetSpoofMode(cb.IsChecked.Value);
				if (string.IsNullOrEmpty(model.SpoofProcessor.Error))
				{
					await model.InitSpoofParams();
				}
			}
			catch (Exception ex)
			{
				Logger.TraceError(ex);
			}
		}

		private async void Pos_Checked(object sender, RoutedEventArgs e)
		{
			var model = this.DataContext as IGnssViewModel;
			if (model == null)
			{
				return;
			}

			var cb = sender as CheckBox;
			if (cb == null || cb.IsChecked == null)
			{
				return;
			}

			try
			{
				model.SpoofProcessor.Error = await model.SetSpoofPos(cb.IsChecked.Value);
				if (string.IsNullOrEmpty(model.SpoofProcessor.Error))
				{
					await model.InitSpoofParams();
				}
			}
			catch (Exception ex)
			{
				Logger.TraceError(ex);
			}
		}

		private async void IndependCheckBox_Click(object sender, RoutedEventArgs e)
		{
			var model = this.DataContext as IGnssViewModel;
			if (model == null)
			{
				return;
			}

			var cb = sender as CheckBox;
			if (cb == null)
			{
				return;
			}

			bool inde = cb.IsChecked.HasValue && cb.IsChecked.Value;
			try
			{
				model.SpoofProcessor.Error = await model.SetIndependentLock(inde);
				if (string.IsNullOrEmpty(model.SpoofProcessor.Error))
				{
					await model.InitSpoofParams();
				}
			}
			catch (Exception ex)
			{
				Logger.TraceError(ex);
			}
		}

		private async void HdmModeCheckBox_Click(object sender, RoutedEventArgs e)
		{
			var model = this.DataContext as IGnssViewModel;
			if (model == null)
			{
				return;
			}

			var cb = sender as CheckBox;
			if (cb == null)
			{
				return;
			}

			bool mode = cb.IsChecked.HasValue && cb.IsChecked.Value;
			try
			{
				model.SpoofProcessor.Error = await model.SetHdmMode(mode);
				if (string.IsNullOrEmpty(model.SpoofProcessor.Error))
				{
					await model.InitSpoofParams();
				}
			}
			catch (Exception ex)
			{
				Logger.TraceError(ex);
			}
		}

		/// <summary>
		/// The first added ComboBoxItem's content is the gain text; if it equals the current
		/// LnaGain nothing is sent, so a selection that matches the device makes no call.
		/// </summary>
		private async void LnaGain_Click(object sender, SelectionChangedEventArgs e)
		{
			var model = this.DataContext as IGnssViewModel;
			if (model == null || e.AddedItems.Count == 0)
			{
				return;
			}

			string gain = ((ComboBoxItem)e.AddedItems[0]).Content.ToString();
			if (gain == model.SpoofParams.LnaGain)
			{
				return;
			}

			try
			{
				model.SpoofProcessor.Error = await model.SetLnaGain(gain);
				if (string.IsNullOrEmpty(model.SpoofProcessor.Error))
				{
					await model.InitSpoofParams();
				}
			}
			catch (Exception ex)
			{
				Logger.TraceError(ex);
			}
		}

		private void ToggleButton_Checked(object sender, RoutedEventArgs e)
		{
			var tb = sender as ToggleButton;
			if (tb == null)
			{
				return;
			}

			// Expands or collapses every group by the toggle state, null counting as collapse.
			this.table.ExpandAll(tb.IsChecked.HasValue && tb.IsChecked.Value);
		}

		private async Task StartUpdate(IGnssViewModel model, TimeSpan period)
		{
			this.StopUpdate();

			// The new source is disposed by using once the run returns, whether it was cancelled
			// or ended.
			using (this._concelationTokenSourceSpoofUpdate = new CancellationTokenSource())
			{
				await TaskUtilities.Run(() => { this.UpdateAction(model); }, period, this._concelationTokenSourceSpoofUpdate.Token);
			}
		}

		private async Task UpdateAction(IGnssViewModel model)
		{
			// While hidden, a refresh tick does nothing instead of querying the model.
			if (!this.IsVisible)
			{
				return;
			}

			await model.InitSpoofParams();
		}

		private void StopUpdate()
		{
			if (this._concelationTokenSourceSpoofUpdate == null)
			{
				return;
			}

			// Cancelling through TaskUtilities ends the run that StartUpdate is awaiting.
			TaskUtilities.CancelToken(this._concelationTokenSourceSpoofUpdate);
		}

		private void CopyOnDoubleClick(object sender, MouseButtonEventArgs e)
		{
			var tb = (TextBox)sender;
			if (tb == null)
			{
				return;
			}

			// Double-click copies the whole text of the box to the clipboard.
			Clipboard.SetDataObject(tb.Text);
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			// Unloading stops the refresh; Loaded starts it again through Load.
			this.StopUpdate();
		}
	}

}
