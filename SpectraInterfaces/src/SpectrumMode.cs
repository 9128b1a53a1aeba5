namespace SpectraInterfaces
{
    /// <summary>
    /// IFilter.ApplyFilter takes this mode, and default(SpectrumMode) is mean.
    /// </summary>
    public enum SpectrumMode
    {
        mean, // 0
        max, // 1
        min // 2 
        // всегда добавлять справа - т.к. enum используется как id - да и имена с соответствующими компонентами одинаковы
    }
}
