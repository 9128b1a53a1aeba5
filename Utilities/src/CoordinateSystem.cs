namespace Utilities
{
    /// <summary>
    /// Базовый класс для всех координатам
    /// </summary>
    public class CoordinateSystem
    {
        /// <summary>
        /// Отображаемое значение эллипсоида.
        /// </summary>
        public string EllipsoidString { get; set; }

        /// <summary>
        /// Эллипсоид
        /// </summary>
        public Ellipsoid Ellipsoid { get; set; } = Ellipsoid.ELL_WGS_84;
    }
}
