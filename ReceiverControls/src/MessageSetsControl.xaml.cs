/*
 * Code-behind for a WPF control that manages receiver message sets: predefined sets that are read
 * from and written to the receiver, and custom sets kept in Config.Instance. The constructor binds
 * each RoutedCommand in the control's resources to Execute, and the resource key picks the action.
 * Execute reports the outcome through model.FinishAction, or through FinishError if an exception
 * is thrown. Predefined-set actions call StartAction, talk to the receiver through the view model,
 * then re-read the set. Custom-set actions edit model.PortsOut.CustomSets and write the list back
 * to the config.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Controllers.Receiver;
using NetInterfaces;
using Gnss;
using Gnss.Greis;
using Gnss.Messages;
using Utilities;

namespace ReceiverControls
{
	public partial class MessageSetsControl
	{
		/// <summary>
		/// Set after the first cmdRefresh that does not throw, so saved custom sets are loaded into
		/// the model only once.
		/// </summary>
		private bool _init;

		public MessageSetsControl()
		{
			this.InitializeComponent();

			foreach (var key in this.Resources.Keys)
			{
				// Non-command resources are skipped. Each handler captures its own key string, and
				// CanExecute is always true.
				if (!(this.Resources[key] is RoutedCommand command)) continue;

				var keyStr = key.ToString();
				this.CommandBindings.Add(new CommandBinding(command,
					async (s, e) => await this.Execute(keyStr, e.OriginalSource as FrameworkElement, e.Parameter),
					(s, e) => { e.CanExecute = true; }));
			}
		}

		private async System.Threading.Tasks.Task Execute(string key, FrameworkElement source, object parameter)
		{
			// Without an IGnssViewModel DataContext the command does nothing and reports nothing.
			if (!(DataContext is IGnssViewModel model)) return;

			var res = OperationResult.Ok;

			try
			{
				switch (key)
				{

					case "cmdApply":
						// A parameter of the wrong type returns early, which skips FinishAction.
						if (!(parameter is PredifinedMessageSet mesApply)) return;
						res = await this.Apply(model, mesApply);
						break;
					case "cmdCancel":
						if (!(parameter is PredifinedMessageSet mesCancel)) return;
						res = await this.Refresh(model, mesCancel);
						break;
					case "cmdRefresh":
						// The first refresh also brings back the sets saved in the settings.
						if (!this._init)
							model.PortsOut.LoadCustomSets(Config.Instance.CustomMessageSets);
						res = await this.Refresh(model);
						this._init = true;
						break;
					case "cmdRestore":
						if (!(parameter is PredifinedMessageSet mesRestore)) return;
						res = await this.Restore(model, mesRestore);
						break;

					case "cmdAddCustomSet":
						this.AddCustomSet(model);
						break;

					case "cmdDeleteCustom":
						if (!(parameter is CustomMessageSet delMes)) return;
						this.DelCustomSet(model, delMes);
						break;
					case "cmdSaveCustom":
						if (!(parameter is CustomMessageSet savMes)) return;
						res = this.SaveCustomSet(model, savMes);
						break;
					case "cmdCancelCustom":
						if (!(parameter is CustomMessageSet canCustMes)) return;
						res = this.RestoreCustomSetFromConfig(canCustMes);
						break;

					case "cmdAddToUserSet":
						var user = parameter.ToString();
						if (string.IsNullOrEmpty(user)) return;
						if (source == null) return;
						// The clicked element's Tag supplies the source set, and the parameter
						// names the destination.
						if (!(source.Tag is MsgSet sourceSet)) return;
						res = await this.AddToUserSet(model, sourceSet, user);
						break;

					default:
						return;
				}

				// Reached only when a case breaks. On failure the helpers have already called
				// FinishError, and FinishAction then also receives Error.
				model.FinishAction(res);
			}
			catch (Exception ex)
			{
				model.FinishError(ex.Message);
				Logger.TraceError(ex);
			}
		}

		private System.Threading.Tasks.Task<OperationResult> AddToUserSet(IGnssViewModel model, MsgSet set, string userPar)
		{
			// The destination is the first predefined set whose name ends with "/" plus the
			// parameter, e.g. "2" matches "a/2".
			var dest = model.PortsOut.PredifSets
				.FirstOrDefault(p => p.Name.EndsWith("/" + userPar));
			if (dest == null)
				return System.Threading.Tasks.Task.FromResult(OperationResult.Error);

			// The destination takes the source set's messages and is then sent to the receiver by
			// Apply.
			dest.ReplaceMessages(set.Messages);
			return this.Apply(model, dest);
		}

		private OperationResult DelCustomSet(IGnssViewModel model, CustomMessageSet delMes)
		{
			// Even when the set is not in the list, the config is still overwritten with the
			// current list.
			if (model.PortsOut.CustomSets.Contains(delMes))
				model.PortsOut.CustomSets.Remove(delMes);

			Config.Instance.CustomMessageSets = model.PortsOut.CustomSets.ToList();
			return OperationResult.Ok;
		}

		private OperationResult AddCustomSet(IGnssViewModel model)
		{
			// The name comes from the current count, e.g. three existing sets give "set 3". The
			// new set starts in edit mode.
			var messSet = new CustomMessageSet
				{ Editing = true, Name = "set " + model.PortsOut.CustomSets.Count.ToString() };

			model.PortsOut.CustomSets.Add(messSet);
			return OperationResult.Ok;
		}

		private OperationResult SaveCustomSet(IGnssViewModel model, CustomMessageSet saveMes)
		{
			saveMes.Editing = false;

			// Each search runs again after a removal, so the collection is never changed while it
			// is being enumerated. Every message must be an EditableOutMsg, or the cast throws.
			var rem = saveMes.Messages.FirstOrDefault(m => ((EditableOutMsg)m).Removed);
			while (rem != null)
			{
				saveMes.Messages.Remove(rem);
				rem = saveMes.Messages.FirstOrDefault(m => ((EditableOutMsg)m).Removed);
			}
			
			foreach (var msg in saveMes.Messages.Cast<EditableOutMsg>())
			{
				msg.Editing = false;
				msg.Edited = false;
			}

			// The whole custom list is written to the config, not only the saved set.
			return UpdateConfig(model.PortsOut.CustomSets.ToList(), saveMes);
		}

		private OperationResult UpdateConfig(System.Collections.Generic.List<CustomMessageSet> customSets, CustomMessageSet saveMes)
		{
			Config.Instance.CustomMessageSets = customSets;
			return this.GetCustomSetFromConfig(customSets, saveMes);
		}

		private OperationResult GetCustomSetFromConfig(
			System.Collections.Generic.List<CustomMessageSet> customSets, CustomMessageSet canCustMes)
		{
			canCustMes.Editing = false;
			// Sets still in edit mode keep their unsaved changes. The others take Messages and
			// Name from the config entry with the same Uid.
			foreach (var s in customSets.Where(s => !s.Editing))
			{
				foreach (var c in Config.Instance.CustomMessageSets)
				{
					if (s.Uid != c.Uid) continue;
					s.Messages = c.Messages;
					s.Name = c.Name;
				}
			}

			return OperationResult.Ok;
		}

		private OperationResult RestoreCustomSetFromConfig(CustomMessageSet canCustMes)
		{
			canCustMes.Editing = false;

			// Cancel reverts Messages and Name from the config entry with the same Uid. If none
			// matches, only Editing is cleared.
			foreach (var s in Config.Instance.CustomMessageSets)
			{
				if (canCustMes.Uid != s.Uid) continue;
				canCustMes.Messages = s.Messages;
				canCustMes.Name = s.Name;
			}

			return OperationResult.Ok;
		}

		private async System.Threading.Tasks.Task<OperationResult> Refresh(IGnssViewModel model, PredifinedMessageSet canMes)
		{
			canMes.Editing = false;

			model.StartAction(RcParameterAction.Get);
			var res = await model.GetPredifSetsMessages(canMes);
			// A non-empty string from the view model is an error message.
			if (!string.IsNullOrEmpty(res))
			{
				model.FinishError(res);
				return OperationResult.Error;
			}
			return OperationResult.Ok;
		}

		private async System.Threading.Tasks.Task<OperationResult> Refresh(IGnssViewModel model)
		{
			model.StartAction(RcParameterAction.Get);
			var res = await model.GetPredifSetsMessages();
			if (!string.IsNullOrEmpty(res))
			{
				model.FinishError(res);
				return OperationResult.Error;
			}
			return OperationResult.Ok;
		}

		private async System.Threading.Tasks.Task<OperationResult> Apply(IGnssViewModel model, PredifinedMessageSet mess)
		{
			// With nothing marked for editing, the set only leaves edit mode and no command is
			// sent.
			if (mess.MessForEditing == 0)
			{
				mess.Editing = false;
				return OperationResult.Ok;
			}

			var commands = mess.GetApplyPacket();

			model.StartAction(RcParameterAction.Set);
			var resSend = await model.SendCommands(commands);
			// The set is re-read even if sending failed. A send error takes precedence over the
			// refresh result.
			var resGet = await this.Refresh(model, mess);

			if (!string.IsNullOrEmpty(resSend))
			{
				model.FinishError(resSend);
				return OperationResult.Error;
			}

			return resGet;
		}

		private async System.Threading.Tasks.Task<OperationResult> Restore(IGnssViewModel model, PredifinedMessageSet mess)
		{
			model.StartAction(ReceiverAction.Restore);
			// Sends the set's InitCommand and then re-reads the set from the receiver.
			var res = await model.GetActionReply(mess.InitCommand as GreisCommand);
			if (!string.IsNullOrEmpty(res))
			{
				model.FinishError(res);
				return OperationResult.Error;
			}

			return await  this.Refresh(model, mess);
		}

		private async void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// A refresh runs every time the control becomes visible with a view-model DataContext.
			if (!IsVisible) return;
			if (!(DataContext is IGnssViewModel)) return;

			await Execute("cmdRefresh", sender as FrameworkElement, null);
		}
	}
}
