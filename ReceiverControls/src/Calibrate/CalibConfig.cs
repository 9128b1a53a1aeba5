/*
 * Provides one lazily created, shared set of calibration settings, kept as named entries in a Nini
 * IConfig section obtained from Gnss.Calib.Config. Each property getter first checks, ignoring
 * case, whether its key is present. If it is not, the getter stores the matching Default value
 * through its own setter, then reads the entry back with the typed GetString, GetFloat or GetInt
 * call. Reading a setting can therefore add an entry to the section, while setters write straight
 * through with no range checks. Callers reach everything through Instance, and the section is
 * captured once, when Instance is first read.
 */
namespace ReceiverControls.Calibrate
{
    using System;
    using System.Globalization;
    using System.Linq;
    using Nini.Config;
    using Utilities;

    /// <summary>
    /// Calibration configuration.
    /// </summary>
    internal class CalibConfig
    {
        private const string StringArraySeparator = "|\r\n";

        /// <summary>
        /// Each Key/Default pair names one entry and the value a getter stores when that entry is
        /// absent. These first pairs are instance fields rather than constants, but nothing in the
        /// class assigns them after initialization.
        /// </summary>
        private string KeyIndGyroRmsMin = "IndGyroRmsMin";
        private int DefaultIndGyroRmsMin = 2;

        private string KeyIndGyroRmsMax = "IndGyroRmsMax";
        private int DefaultIndGyroRmsMax = 8;

        private string KeyIndGyroWMax = "IndGyroWMax";
        private int DefaultIndGyroWMax = 1480;

        private string KeyIndGyroWLimits = "IndGyroWLimits";
        private int DefaultIndGyroWLimits = 40;

        private string KeyIndGyroWMin = "IndGyroWMin";
        /// <summary>
        /// This field has no initializer, so it holds the int default 0, and IndGyroWMin writes 0
        /// when its key is missing.
        /// </summary>
        private int DefaultIndGyroWMin;

        private string KeyIndGyroMainEdgeValue = "IndGyroMainEdgeValue";
        private int DefaultIndGyroMainEdgeValue = 5880;

        private string KeyIndGyroEdgeLimit = "IndGyroEdgeLimit";
        private int DefaultIndGyroEdgeLimit = 100;

        private string KeyIndGyroMainEdgeLimit = "IndGyroMainEdgeLimit";
        private int DefaultIndGyroMainEdgeLimit = 30;

        private string KeyIndGyroRotation = "IndGyroRotation";
        private float DefaultIndGyroRotation = 0.5f;

        private string KeyStartTableScript = "StartTableScript";
        private string DefaultStartTableScript = @"Table_Scripts\start_table.bat";

        private string KeyStopTableScript = "StopTableScript";
        private string DefaultStopTableScript = @"Table_Scripts\stop_table.bat";

        private string KeyTableDelay = "TableDelay";
        private int DefaultTableDelay = 10000;

        private string KeyTableStopDelay = "TableStopDelay";
        private int DefaultTableStopDelay = 5000;

        private const string KeyAutoStartCommand = "AutoStartCommand";
        private const string DefaultAutoStartCommand = "";

        private const string KeyAutoStopCommand = "AutoStopCommand";
        private const string DefaultAutoStopCommand = "";

        /// <summary>
        /// The plain offset window defaults to -10..+10 and the strong window to -7..+7, so with
        /// defaults the strong limits lie inside the plain ones.
        /// </summary>
        private const string KeyOffsetMin = "OffsetMin";
        private const float DefaultOffsetMin = -10;

        private const string KeyOffsetMax = "OffsetMax";
        private const float DefaultOffsetMax = +10;

        private const string KeyOffsetStrongMin = "OffsetStrongMin";
        private const float DefaultOffsetStrongMin = -7;

        private const string KeyOffsetStrongMax = "OffsetStrongMax";
        private const float DefaultOffsetStrongMax = +7;

        private const string KeyMagnitudeMin = "MagnitudeMin";
        private const float DefaultMagnitudeMin = 997.5f;

        private const string KeyMagnitudeMax = "MagnitudeMax";
        private const float DefaultMagnitudeMax = 1000;

        /// <summary>
        /// With its default thread-safety mode, Lazy&lt;T&gt; runs the private constructor at most
        /// once, even if several threads read Instance together. No section is fetched from
        /// Gnss.Calib.Config until that first read.
        /// </summary>
        private static readonly Lazy<CalibConfig> lazy = new Lazy<CalibConfig>(() => new CalibConfig());

        /// <summary>
        /// Private so that Instance is the only way to obtain the configuration. The section is
        /// the one that holds the levels limits (Gnss.Calib.Config), so both read one store.
        /// </summary>
        private CalibConfig()
        {
            // The reference is taken once here, and Configuration has a private setter that
            // nothing else assigns. If Gnss.Calib.Config later exposes a different section, this
            // class keeps using the one captured now.
            Configuration = Gnss.Calib.Config.Instance.Configuration;
        }

        public static CalibConfig Instance
        {
            get { return lazy.Value; }
        }

        public IConfig Configuration { get; private set; }

        private bool KeyExists(string keyName)
        {
            // Lowercases both the stored key and the requested name with the current culture, so
            // an entry written as offsetmin counts as present for OffsetMin. It walks the whole
            // key list on every call, and each property getter calls it once per read.
            return Configuration.GetKeys().Any(key => key.ToLower(CultureInfo.CurrentCulture) == keyName.ToLower(CultureInfo.CurrentCulture));
        }

        #region Configuration
        public string AutoStartCommand
        {
            get
            {
                // A missing entry is filled by calling this property's own setter, so the default
                // is added to the section and then read back on the next line like any stored
                // value. Later reads find the key and skip this step.
                if (!KeyExists(KeyAutoStartCommand)) AutoStartCommand = DefaultAutoStartCommand;
                return Configuration.GetString(KeyAutoStartCommand);
            }

            set
            {
                Configuration.Set(KeyAutoStartCommand, value);
            }
        }

        public string AutoStopCommand
        {
            get
            {
                if (!KeyExists(KeyAutoStopCommand)) AutoStopCommand = DefaultAutoStopCommand;
                return Configuration.GetString(KeyAutoStopCommand);
            }

            set
            {
                Configuration.Set(KeyAutoStopCommand, value);
            }
        }

        /// <summary>
        /// Minimum offset limit
        /// </summary>

        public float OffsetMin
        {
            get
            {
                // With no OffsetMin entry, this stores -10, and the next line parses it back as
                // -10f.
                if (!KeyExists(KeyOffsetMin)) OffsetMin = DefaultOffsetMin;
                return Configuration.GetFloat(KeyOffsetMin);
            }

            set
            {
                Configuration.Set(KeyOffsetMin, value);
            }
        }

        /// <summary>
        /// Maximum offset limit
        /// </summary>
        public float OffsetMax
        {
            get
            {
                if (!KeyExists(KeyOffsetMax)) OffsetMax = DefaultOffsetMax;
                return Configuration.GetFloat(KeyOffsetMax);
            }

            set
            {
                Configuration.Set(KeyOffsetMax, value);
            }
        }

        /// <summary>
        /// Minimum strong offset limit
        /// </summary>
        public float OffsetStrongMin
        {
            get
            {
                if (!KeyExists(KeyOffsetStrongMin)) OffsetStrongMin = DefaultOffsetStrongMin;
                return Configuration.GetFloat(KeyOffsetStrongMin);
            }

            set
            {
                Configuration.Set(KeyOffsetStrongMin, value);
            }
        }

        /// <summary>
        /// Maximum strong offset limit
        /// </summary>
        public float OffsetStrongMax
        {
            get
            {
                if (!KeyExists(KeyOffsetStrongMax)) OffsetStrongMax = DefaultOffsetStrongMax;
                return Configuration.GetFloat(KeyOffsetStrongMax);
            }

            set
            {
                Configuration.Set(KeyOffsetStrongMax, value);
            }
        }

        /// <summary>
        /// Minimum magnitude limit
        /// </summary>
        public float MagnitudeMin
        {
            get
            {
                if (!KeyExists(KeyMagnitudeMin)) MagnitudeMin = DefaultMagnitudeMin;
                return Configuration.GetFloat(KeyMagnitudeMin);
            }

            // Setters accept any value; nothing here keeps MagnitudeMin at or below MagnitudeMax,
            // whose defaults are 997.5 and 1000.
            set
            {
                Configuration.Set(KeyMagnitudeMin, value);
            }
        }

        /// <summary>
        /// Maximum magnitude limit
        /// </summary>
        public float MagnitudeMax
        {
            get
            {
                if (!KeyExists(KeyMagnitudeMax)) MagnitudeMax = DefaultMagnitudeMax;
                return Configuration.GetFloat(KeyMagnitudeMax);
            }

            set
            {
                Configuration.Set(KeyMagnitudeMax, value);
            }
        }

        public int IndGyroRmsMin
        {
            get
            {
                // Defaults to 2, against 8 for IndGyroRmsMax. A stored entry always wins over the
                // default, even if it reverses that ordering.
                if (!KeyExists(KeyIndGyroRmsMin)) IndGyroRmsMin = DefaultIndGyroRmsMin;
                return Configuration.GetInt(KeyIndGyroRmsMin);
            }

            set
            {
                Configuration.Set(KeyIndGyroRmsMin, value);
            }
        }

        public int IndGyroRmsMax
        {
            get
            {
                if (!KeyExists(KeyIndGyroRmsMax)) IndGyroRmsMax = DefaultIndGyroRmsMax;
                return Configuration.GetInt(KeyIndGyroRmsMax);
            }

            set
            {
                Configuration.Set(KeyIndGyroRmsMax, value);
            }
        }

        public int IndGyroWMax
        {
            get
            {
                if (!KeyExists(KeyIndGyroWMax)) IndGyroWMax = DefaultIndGyroWMax;
                return Configuration.GetInt(KeyIndGyroWMax);
            }

            set
            {
                Configuration.Set(KeyIndGyroWMax, value);
            }
        }

        public int IndGyroWLimits
        {
            get
            {
                if (!KeyExists(KeyIndGyroWLimits)) IndGyroWLimits = DefaultIndGyroWLimits;
                return Configuration.GetInt(KeyIndGyroWLimits);
            }

            set
            {
                Configuration.Set(KeyIndGyroWLimits, value);
            }
        }

        public int IndGyroWMin
        {
            get
            {
                if (!KeyExists(KeyIndGyroWMin)) IndGyroWMin = DefaultIndGyroWMin;
                return Configuration.GetInt(KeyIndGyroWMin);
            }

            set
            {
                Configuration.Set(KeyIndGyroWMin, value);
            }
        }

        public int IndGyroMainEdgeValue
        {
            get
            {
                // Defaults to 5880. IndGyroMainEdgeLimit (30) and IndGyroEdgeLimit (100) are
                // separate entries, each filled and read on its own.
                if (!KeyExists(KeyIndGyroMainEdgeValue)) IndGyroMainEdgeValue = DefaultIndGyroMainEdgeValue;
                return Configuration.GetInt(KeyIndGyroMainEdgeValue);
            }

            set
            {
                Configuration.Set(KeyIndGyroMainEdgeValue, value);
            }
        }

        public int IndGyroEdgeLimit
        {
            get
            {
                if (!KeyExists(KeyIndGyroEdgeLimit)) IndGyroEdgeLimit = DefaultIndGyroEdgeLimit;
                return Configuration.GetInt(KeyIndGyroEdgeLimit);
            }

            set
            {
                Configuration.Set(KeyIndGyroEdgeLimit, value);
            }
        }

        public int IndGyroMainEdgeLimit
        {
            get
            {
                if (!KeyExists(KeyIndGyroMainEdgeLimit)) IndGyroMainEdgeLimit = DefaultIndGyroMainEdgeLimit;
                return Configuration.GetInt(KeyIndGyroMainEdgeLimit);
            }

            set
            {
                Configuration.Set(KeyIndGyroMainEdgeLimit, value);
            }
        }

        public float IndGyroRotation
        {
            get
            {
                // This entry is a float, so it is read with GetFloat; the default stored when it
                // is absent is 0.5.
                if (!KeyExists(KeyIndGyroRotation)) IndGyroRotation = DefaultIndGyroRotation;
                return Configuration.GetFloat(KeyIndGyroRotation);
            }

            set
            {
                Configuration.Set(KeyIndGyroRotation, value);
            }
        }

        public string StartTableScript
        {
            get
            {
                // The default is a relative path with backslash separators, stored and returned as
                // text with no check that the file exists.
                if (!KeyExists(KeyStartTableScript)) StartTableScript = DefaultStartTableScript;
                return Configuration.GetString(KeyStartTableScript);
            }

            set
            {
                Configuration.Set(KeyStartTableScript, value);
            }
        }

        public string StopTableScript
        {
            get
            {
                if (!KeyExists(KeyStopTableScript)) StopTableScript = DefaultStopTableScript;
                return Configuration.GetString(KeyStopTableScript);
            }

            set
            {
                Configuration.Set(KeyStopTableScript, value);
            }
        }

        public int TableDelay
        {
            get
            {
                // Stored as a plain int; the defaults make this delay 10000, twice the 5000 used
                // by TableStopDelay.
                if (!KeyExists(KeyTableDelay)) TableDelay = DefaultTableDelay;
                return Configuration.GetInt(KeyTableDelay);
            }

            set
            {
                Configuration.Set(KeyTableDelay, value);
            }
        }

        public int TableStopDelay
        {
            get
            {
                if (!KeyExists(KeyTableStopDelay)) TableStopDelay = DefaultTableStopDelay;
                return Configuration.GetInt(KeyTableStopDelay);
            }

            set
            {
                Configuration.Set(KeyTableStopDelay, value);
            }
        }
        #endregion
    }
}
