using System;

namespace Gnss.Messages
{
    /// <summary>
    /// A message set the user can edit; its messages are EditableOutMsg.
    /// </summary>
    public class EditableMsgSet : MsgSet
    {
        private bool _editing;

        /// <summary>
        /// True while the set is open for editing.
        /// </summary>
        public bool Editing
        {
            get => _editing;
            set
            {
                _editing = value;
                RaisePropertyChanged(nameof(Editing));
            }
        }

        /// <summary>
        /// Identity of the set across renames and saved copies.
        /// </summary>
        public Guid Uid { get; set; } = Guid.NewGuid();
    }
}
