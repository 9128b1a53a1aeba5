using System;
using System.Linq;
using Nini.Config;
using Utilities;

namespace Gnss.Calib
{
    /// <summary>
    /// Limits a levels calibration must meet (CalibAccelDevice): offsets, the stricter offsets of
    /// the report, and the magnitude. They are kept in the settings file's section named after
    /// this assembly, which the receiver screens' CalibConfig shares; a missing key is written
    /// with its default first.
    /// </summary>
    public sealed class Config
    {
        private static readonly Lazy<Config> lazy = new Lazy<Config>(() => new Config());

        private Config()
        {
            Configuration = ConfigUtilities.CreateConfig(typeof(Config).Assembly.GetName().Name);
        }

        public static Config Instance => lazy.Value;

        public IConfig Configuration { get; }

        public float OffsetMin { get => Get("OffsetMin", -10); set => Configuration.Set("OffsetMin", value); }

        public float OffsetMax { get => Get("OffsetMax", 10); set => Configuration.Set("OffsetMax", value); }

        public float OffsetStrongMin { get => Get("OffsetStrongMin", -7); set => Configuration.Set("OffsetStrongMin", value); }

        public float OffsetStrongMax { get => Get("OffsetStrongMax", 7); set => Configuration.Set("OffsetStrongMax", value); }

        public float MagnitudeMin { get => Get("MagnitudeMin", 997.5f); set => Configuration.Set("MagnitudeMin", value); }

        public float MagnitudeMax { get => Get("MagnitudeMax", 1000); set => Configuration.Set("MagnitudeMax", value); }

        private float Get(string key, float defaultValue)
        {
            if (!Configuration.GetKeys().Contains(key)) Configuration.Set(key, defaultValue);
            return Configuration.GetFloat(key);
        }
    }
}
