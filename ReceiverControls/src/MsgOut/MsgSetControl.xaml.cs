/*
 * User control for editing a message set that is bound as an EditableMsgSet DataContext. Each
 * RoutedCommand in its resources is bound to Execute. There cmdAdd appends a chosen message from
 * the known-message list, and cmdAddOpen refreshes a message tree with the set's current messages.
 * Errors from either command are logged and not passed on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using Gnss.Messages;
using Utilities;

namespace ReceiverControls.MsgOut
{
    /// <summary>
    /// Interaction logic for MsgSetControl.xaml
    /// </summary>
    public partial class MsgSetControl : UserControl
    {
        /// <summary>
        /// Replaced in the constructor by MessagesDict.GetMessages(); AddMessage searches this
        /// list.
        /// </summary>
        public List<GreisMessage> Messages { get; private set; } = new List<GreisMessage>();

        public MsgSetControl()
        {
            InitializeComponent();
            // Every RoutedCommand in the control's resources is bound on this instance. Its resource
            // key becomes the switch key in Execute, and CanExecute is always true.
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
            Messages = MessagesDict.GetMessages();
        }

        void Execute(string key, FrameworkElement source, object parameter)
        {
            var msg = string.Empty;
            try
            {
                switch (key)
                {
                    case "cmdAdd":
                        // The parameter must be a KeyValuePair of message and description; any
                        // other type makes this cast throw, and the catch below logs it.
                        var msgDescr = (KeyValuePair<string, string>)parameter;
                        // Without an EditableMsgSet DataContext the command does nothing.
                        var msgSet = DataContext as EditableMsgSet;
                        if (msgSet == null)
                        {
                            break;
                        }
                        AddMessage(msgSet, msgDescr.Key, msgDescr.Value);
                        break;
                    case "cmdAddOpen":
                        // The parameter is the tree control to refresh; a different type throws
                        // here and is logged.
                        var messageDictionaryTV = (GreisMsgsTrV)parameter;
                        var msgSetForAdding = DataContext as EditableMsgSet;
                        if (msgSetForAdding == null)
                        {
                            break;
                        }
                        AddMessageOpen(msgSetForAdding, messageDictionaryTV);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex);
            }

        }

        void AddMessageOpen(EditableMsgSet msgForAddingSet, GreisMsgsTrV msgDict)
        {
            var msgSet = DataContext as EditableMsgSet;
            if (msgSet == null)
            {
                return;
            }
            // The tree receives the message list of the set being edited.
            msgDict.RefreshTree(msgForAddingSet.Messages);
        }

        void AddMessage(EditableMsgSet msgSet, string msg, string descr)
        {
            // Both message name and description must match; with no match nothing is added.
            var message = Messages.FirstOrDefault(m => m.Message == msg && m.Description == descr);
            if (message == null)
            {
                return;
            }
            var msgList = msgSet.Messages;
            // New entries are flagged Added, and the ID loses its square brackets, so a message
            // [XY] gets MsgID XY.
            msgList.Add(new EditableOutMsg
            {
                Type = message.Type,
                MsgID = message.Message.Replace("[", string.Empty).Replace("]", string.Empty), // we remove [] in ALM, PJS messages
                Description = message.Description,
                Added = true
            });
        }

        private void Border_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
    }
}
