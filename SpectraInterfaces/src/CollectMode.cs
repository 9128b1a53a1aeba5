namespace SpectraInterfaces
{
    /// <summary>
    /// The default value is y, the first member, which does not wait.
    /// </summary>
    public enum CollectMode
    {
        y, // не ждать постоянного включения
        on, //ждать включения
        always, // ждать всегда
    }

}
