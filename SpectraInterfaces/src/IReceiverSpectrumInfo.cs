namespace SpectraInterfaces
{
    /// <summary>
    /// интерфейс информации по приемнику
    /// </summary>
    public interface IReceiverSpectrumInfo
    {
        /// <summary>
        /// долгота
        /// </summary>
        double lon { get; set; }

        /// <summary>
        /// широта
        /// </summary>
        double lat { get; set; }

        /// <summary>
        /// высота
        /// </summary>
        double alt { get; set; }

        /// <summary>
        /// модель
        /// </summary>
        string model { get; set; }

        /// <summary>
        /// имя
        /// </summary>
        string name { get; set; }

        /// <summary>
        /// позиция - для обратной совместимости
        /// </summary>
        string Position { get; }

        /// <summary>
        /// серийный номер
        /// </summary>
        string serial { get; set; }
        
        /// <summary>
        /// версия платы
        /// </summary>
        string board_ver { get; set; }

        /// <summary>
        /// версия прошивки
        /// </summary>
        string fw_version { get; set; }

        /// <summary>
        /// производитель
        /// </summary>
        string vendor { get; set; }

        /// <summary>
        /// id приемника
        /// </summary>
        string receiver_id { get; set; }

        /// <summary>
        /// ревизия приемника 4 или 5 
        /// </summary>
        int hw { get; set; }
    }
}
