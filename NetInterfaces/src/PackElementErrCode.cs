namespace NetInterfaces
{
    /// <summary>
    /// Определяет код ошибки пакета для раннего оповещения.
    /// </summary>
    public enum PackElementErrCode
    {
        /// <summary>
        /// Ошибок в пакете не обнаружено.
        /// </summary>
        none,     
        /// <summary>
        /// Неизвестная ошибка системы.
        /// </summary>
        system,
        /// <summary>
        /// Неизвестная ошибка приемника;
        /// </summary>
        receiver
    }
}
