/*
 * A WPF control that lets the user mark an outgoing message as edited or removed. The constructor
 * binds each routed command found in the control's resources to Execute, which uses the command's
 * resource key to choose the action. The action sets a flag on the EditableOutMsg passed as the
 * command parameter. Typing in a TextBox whose Tag holds a message also marks it edited, and the
 * Loaded handler resets that flag once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Gnss.Messages;
using Utilities;

namespace ReceiverControls.MsgOut
{
    /// <summary>
    /// Interaction logic for OutMsgControl.xaml
    /// </summary>
    public partial class OutMsgControl : UserControl
    {
        public OutMsgControl()
        {
            InitializeComponent();
            // Resources that aren't RoutedCommands are skipped. Each command's binding can always
            // execute, and keyStr is captured per loop pass so each handler keeps its own key.
            foreach (var key in Resources.Keys)
            {
                var cmd = Resources[key] as RoutedCommand;
                if (cmd != null)
                {
                    var keyStr = key.ToString();
                    CommandBindings.Add(
                        new CommandBinding(cmd,
                            (s, e) => Execute(keyStr, e.OriginalSource as FrameworkElement, e.Parameter),
                            (s, e) => e.CanExecute = true
                        )
                    );
                }
            }
        }

        void Execute(string key, FrameworkElement source, object parameter)
        {
            var msg = string.Empty;
            try
            {
                // An unknown key, or a parameter that isn't an EditableOutMsg, does nothing.
                // Exceptions are logged and not rethrown, so a failing command doesn't end the UI.
                switch (key)
                {
                    case "cmdEdit":
                        var editableMsg = parameter as EditableOutMsg;
                        if (editableMsg == null)
                        {
                            break;
                        }
                        EditMessage(editableMsg);
                        break;
                    case "cmdRemove":
                        var removableMsg = parameter as EditableOutMsg;
                        if (removableMsg == null)
                        {
                            break;
                        }
                        RemovedMessage(removableMsg);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex);
            }
        }

        void EditMessage(EditableOutMsg msg)
        {
            msg.Edited = true;
        }

        void RemovedMessage(EditableOutMsg msg)
        {
            msg.Removed = true;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var element = sender as TextBox;
            if (element == null)
            {
                return;
            }
            // The message comes from the TextBox's Tag, so text filled in by the initial binding
            // marks it edited too.
            var editableMsg = element.Tag as EditableOutMsg;
            if (editableMsg == null)
            {
                return;
            }
            EditMessage(editableMsg);
        }

        /// <summary>
        /// Clears the Edited flag when the control first loads. This undoes flags set by
        /// TextChanged while bound text was first filled in; a later load (a tab switch) keeps
        /// the user's edits.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var uc = sender as FrameworkElement;
            if (uc == null)
            {
                return;
            }
            var editableMsg = uc.DataContext as EditableOutMsg;
            if (editableMsg == null)
            {
                return;
            }
            // Unsubscribing first makes the reset run once per control instance. If the
            // DataContext isn't a message yet, the handler stays attached and tries again on the
            // next load.
            uc.Loaded -= UserControl_Loaded;
            editableMsg.Edited = false;
        }
    }
}
