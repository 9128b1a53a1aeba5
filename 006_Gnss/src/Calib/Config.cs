namespace Gnss.Calib
{
    /// <summary>
    /// Limits a levels calibration must meet (CalibAccelDevice): offsets, the stricter offsets of
    /// the report, and the magnitude. The defaults are those of the receiver screens' settings.
    /// </summary>
    public sealed class Config
    {
        private Config()
        {
        }

        public static Config Instance { get; } = new Config();

        public float OffsetMin { get; set; } = -10;

        public float OffsetMax { get; set; } = 10;

        public float OffsetStrongMin { get; set; } = -7;

        public float OffsetStrongMax { get; set; } = 7;

        public float MagnitudeMin { get; set; } = 997.5f;

        public float MagnitudeMax { get; set; } = 1000;
    }
}
