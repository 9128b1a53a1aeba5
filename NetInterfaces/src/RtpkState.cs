namespace NetInterfaces
{
    /// <summary>
    /// Определяет состояние расчетного ядра.
    /// </summary>
    public enum RtpkState
    {
        /// <summary>
        /// Ядро не работает.
        /// </summary>
        idle,
        /// <summary>
        /// Ядро работает в режиме ожидания.
        /// </summary>
        starting,
        /// <summary>
        /// Ядро работает в режиме обработки.
        /// </summary>
        running,

        /// <summary>
        /// Специальное значение. Не допустимо
        /// при работе с RtpkCore.
        /// </summary>
        none
    }
}
