namespace NetInterfaces
{
    /// <summary>
    /// Приоритет данных, которые получает приемник.
    /// </summary>
    public enum RcResourcePriority
    {
        /// <summary>
        /// Дифференциальные поправки.
        /// </summary>
        Corrections,

        /// <summary>
        /// Файл локальной коррекции.
        /// </summary>
        FileDownloading
    }
}
