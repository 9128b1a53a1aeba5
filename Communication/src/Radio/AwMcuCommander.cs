using System.Globalization;
using System.Text.RegularExpressions;

namespace Communication.Radio
{
    /// <summary>
    /// Класс инкапсулирует работу с методом обновления AwMcu
    /// </summary>
    public class AwMcuCommander : AwModemCommander
    {
        /// <summary>
        /// Конструктор, переписывает команды
        /// </summary>
        public AwMcuCommander()
        {
            // (AW PIO Start upgrrade command) 
            Commands[ModemCommands.Xmod] = new ModemCommand
            {
                Command = Constants.Mcu,
                AnswerOk = ((char) 0x15).ToString(CultureInfo.InvariantCulture),
                ValidAnswer = new Regex(((char) 0x15).ToString(CultureInfo.InvariantCulture))
            };
        }
    }
}
