using System.ComponentModel;
using Utilities;

namespace Controllers
{
    // наблюдатель команд для логгирования фактов обработки команд полученных сообщений
    public class CommandReplyLogger: CommandObserverReplyConsumer, INotifyPropertyChanged
    {
        // событие - изменилась модель представления
        public event PropertyChangedEventHandler PropertyChanged;

        // вызывается при изменении модели представления при соответствующем изменении модели и обновлении данных 
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // команда
        private string _command;
        /// <summary>
        /// Overridden to raise a change notification on every set, even for the same value, so a
        /// bound view always shows the latest command.
        /// </summary>
        public override string Command
        {
            get => _command;
            set
            {
                _command = value;
                RaisePropertyChanged("Command");
            }
        }

        // ответ
        private string _reply;
        /// <summary>
        /// Same for the reply text.
        /// </summary>
        public override string Reply
        {
            get => _reply;
            set
            {
                _reply = value;
                RaisePropertyChanged("Reply");
            }
        }
    }
}
