/*
 * Парсит и формирует префикс вида %...%, задающий тип команды-оператора для последующего 
 * разбора записи Greis-команды с параметрами.
 * */

namespace ReceiverControls.ManualConsole
{
    /// <summary>
    /// Команда задана в виде %текст%GreisCommand или просто GreisCommmand
    /// </summary>
    class CmdStatementIdentifier
    {        
        public bool IsExist
        {
            get;
            private set;
        }
        string _text = null;
        /// <summary>
        /// Возвращает команду без префикса %...%
        /// </summary>
        public string Parse(string cmd)
        {
            string result = cmd;
            // A prefix counts only if the text starts with % and a second % follows. For example,
            // "%ab%CMD" stores "ab" and returns "CMD". Without a closing %, the input is returned
            // unchanged.
            if (cmd.Length > 0 && cmd.StartsWith("%"))
            {
                int closeBrakeInd = cmd.IndexOf("%", 1);
                if (closeBrakeInd > 0)
                {
                    // IsExist and _text keep the last prefix found; a later call without a prefix
                    // does not clear them.
                    IsExist = true;
                    _text = cmd.Substring(1, closeBrakeInd - 1);
                    result = cmd.Substring(closeBrakeInd + 1);
                }
            }
            return result;
        }

        public string Get()
        {
            if (!IsExist)
                return string.Empty;
            // Rebuilds the prefix, e.g. "ab" gives "%ab%".
            return string.Format("%{0}%", _text);
        }
    }
}
