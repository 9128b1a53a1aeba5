namespace NetInterfaces
{
    /// <summary>
    /// Определяет тип передаваемого сообщения.
    /// </summary>
    public enum PackElementService
    {
        /// <summary>
        /// TELNEREN-RAW-сообщение
        /// </summary>
        raw,
        /// <summary>
        /// set-TELNEREN-сообщение
        /// </summary>
        set,
        /// <summary>
        /// get-TELNEREN-сообщение
        /// </summary>
        get
    }
}
