/*
 * Keeps the application's remembered settings in one Nini config section, reached through a lazily
 * created single instance: mostly last-used folders and file paths, plus locale, recent command
 * lines, tile placement, a visibility flag, a WLAN password and custom message sets. Every getter
 * first calls KeyExists; when the key is absent, it assigns the default through its own setter, so
 * the first read writes the default into the configuration and then reads it back. Every setter
 * wraps Configuration.Set and, on UnauthorizedAccessException, turns off the source's AutoSave
 * instead of letting the exception escape. Arrays and lists are flattened to a single string
 * before storage and rebuilt on each read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Gnss.Messages;
using Nini.Config;
using Utilities;

namespace ReceiverControls
{
    /// <summary>
    /// The key strings below are the names stored in the configuration, so changing one leaves
    /// previously saved values unfound and the getter falls back to its default.
    /// </summary>
    internal class Config
    {
        /// <summary>
        /// Joins LastGreisCommands entries on write, but on read its three characters are used one
        /// by one as split characters. Entries must therefore not contain '|', CR or LF, or they
        /// come back as several pieces.
        /// </summary>
        const string StringArraySeparator = "|\r\n";
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safety mode runs the private constructor at most
        /// once, on the first access to Instance, even when several threads reach it together.
        /// </summary>
        private static readonly Lazy<Config> lazy =
            new Lazy<Config>(() =>
                new Config());

        /// <summary>
        /// Every caller shares this one instance and therefore one IConfig, so a value set in one
        /// place is what getters see everywhere.
        /// </summary>
        public static Config Instance => lazy.Value;
        /// <summary>
        /// Each default path is resolved once, when the single instance is built; Personal is the
        /// user's documents folder.
        /// </summary>
        private readonly string DefaultLastPathReportFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private readonly string DefaultLastPathDownload = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private readonly string DefaultLastPathLoadedScript = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private readonly string DefaultLastPathLoadedFirmware = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private readonly string DefaultLastPathUploadFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private readonly string DefaultLastPathOptionsFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private readonly string DefaultLastPathLogFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private readonly string KeyCurrentLocale = "CurrentLocale";
        private readonly string KeyLastPathReportFile = "LastPathReportFile";
        private readonly string KeyLastPathDownload = "LastPathDownload";
        private readonly string KeyLastPathLoadedScript = "LastPathLoadedScript";
        private readonly string KeyLastPathLoadedFirmware = "LastPathLoadedFirmware";
        private readonly string KeyLastPathUploadFile = "LastPathUploadFile";
        private readonly string KeyLastPathOptionsFile = "LastPathOptionsFile";
        private readonly string KeyLastPathLogFile = "LastPathLogFile";
        /// <summary>
        /// The stored key name literally begins with "Key", unlike the other keys, and saved values
        /// are found only under that exact spelling.
        /// </summary>
        private readonly string KeyLastGreisCommands = "KeyLastGreisCommands";
        private readonly string KeyCustomMessageSets = "CustomMessageSets";
        /// <summary>
        /// Empty list written as XML the first time CustomMessageSets is read with no stored value;
        /// the same instance is serialized each time and is not modified in this class.
        /// </summary>
        private readonly List<CustomMessageSet> DefaultCustomMessageSets = new List<CustomMessageSet>();

        private readonly string KeyLastPathRt = "LastRTFolder";
        private readonly string KeyLastPathRtStatistic = "LastStatisticFile";

        private readonly string KeyTilesPosition = "TilesPosition";
        private readonly string DefaultTilesPosition = "Left";
        private readonly string KeySpoofVisible = "SpoofVisible";
        private readonly bool DefaultSpoofVisible = false;
        private readonly string KeyWlanPassword = "WlanPassword";
        private readonly string DefaultWlanPassword = "1234";

        /// <summary>
        /// These generic names share the one section with every other key, so no other property may
        /// reuse them without colliding.
        /// </summary>
        private const string KeySpectraLastPathFile = "LastPathFile";
        private const string KeySpectraLastPathFolder = "LastPathFolder";

        private readonly string DefaultSpectraLastPathFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// The Spectra folder default is the Pictures folder, unlike the other path defaults, which
        /// use Personal.
        /// </summary>
        private readonly string DefaultSpectraLastPathFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

        private Config()
        {
            // Every property reads and writes through this one IConfig, opened for the section
            // named after the assembly.
            Configuration = ConfigUtilities.CreateConfig(ConfigSectionName);
        }

        public IConfig Configuration { get; private set; }

        /// <summary>
        /// Uses the assembly's simple name, which is fixed for a build, so the section name does
        /// not change while running.
        /// </summary>
        private static string ConfigSectionName => typeof(Config).Assembly.GetName().Name;

        public string LastSpectraPathFile
        {
            get
            {
                // Going through the setter rather than returning the default directly stores the
                // default, so later reads and the saved configuration both see it.
                if (!KeyExists(KeySpectraLastPathFile))
                    LastSpectraPathFile = DefaultSpectraLastPathFile;
                return Configuration.GetString(KeySpectraLastPathFile);
            }
            set
            {
                try
                {
                    Configuration.Set(KeySpectraLastPathFile, value);
                }
                catch (UnauthorizedAccessException)
                {
                    // Once this catch switches AutoSave off, later Set calls from every property
                    // no longer try to write the source. The exception is not rethrown, so callers
                    // get no signal that the value may not have been persisted.
                    Configuration.ConfigSource.AutoSave = false;
                }
            }
        }
        public string LastSpectraPathFolder
        {
            get
            {
                if (!KeyExists(KeySpectraLastPathFolder))
                    LastSpectraPathFolder = DefaultSpectraLastPathFolder;
                return Configuration.GetString(KeySpectraLastPathFolder);
            }
            set
            {
                try
                {
                    Configuration.Set(KeySpectraLastPathFolder, value);
                }
                catch (UnauthorizedAccessException)
                {
                    Configuration.ConfigSource.AutoSave = false;
                }
            }
        }

        /// <summary>
        /// Case-insensitive existence test used by every getter before it reads. It lowers both
        /// sides with the current culture and scans the full key list, so each property read costs
        /// one pass over all keys. Example: a stored key "lastpathdownload" counts as a match for
        /// "LastPathDownload".
        /// </summary>
        private bool KeyExists(string keyName)
        {
            return Configuration.GetKeys().Any(key => key.ToLower(CultureInfo.CurrentCulture) == keyName.ToLower(CultureInfo.CurrentCulture));
        }
        public string LastPathReportFile
        {
            get
            {
                if (!KeyExists(KeyLastPathReportFile))
                    LastPathReportFile = DefaultLastPathReportFile;
                return Configuration.GetString(KeyLastPathReportFile);
            }
            set
            {
                try
                {
                    Configuration.Set(KeyLastPathReportFile, value);
                }
                catch (UnauthorizedAccessException)
                {
                    Configuration.ConfigSource.AutoSave = false;
                }
            }
        }
        public string LastPathDownload
        {
            get
            {
                if (!KeyExists(KeyLastPathDownload))
                    LastPathDownload = DefaultLastPathDownload;
                return Configuration.GetString(KeyLastPathDownload);
            }
            set
            {
                try
                {
                    Configuration.Set(KeyLastPathDownload, value);
                }
                catch (UnauthorizedAccessException)
                {
                    Configuration.ConfigSource.AutoSave = false;
                }

            }
        }
        public string CurrentLocale
        {
            get
            {
                // The default is the current UI culture's name, for example "en-US" on a US
                // English thread. It is captured only on the first read, so later culture changes
                // do not alter a value already stored.
                if (!KeyExists(KeyCurrentLocale))
                    CurrentLocale = Thread.CurrentThread.CurrentUICulture.ToString();
                return Configuration.GetString(KeyCurrentLocale);
            }
            set
            {
                try
                {
                    Configuration.Set(KeyCurrentLocale, value);
                }
                catch (UnauthorizedAccessException)
                {
                    Configuration.ConfigSource.AutoSave = false;
                }
            }
        }

        public string LastPathLoadedOptions
        {
            get
            {
                if (!KeyExists(KeyLastPathOptionsFile))
                    LastPathLoadedOptions = DefaultLastPathOptionsFile;
                return Configuration.GetString(KeyLastPathOptionsFile);
            }
            set
            {
                try
                {
                    Configuration.Set(KeyLastPathOptionsFile, value);
                }
                catch (UnauthorizedAccessException)
                {
                    Configuration.ConfigSource.AutoSave = false;
                }
            }
        }
        public string LastPathLogFile
        {
            get
            {
                if (!KeyExists(KeyLastPathLogFile))
                    LastPathLogFile = DefaultLastPathLogFile;
                return Configuration.GetString(KeyLastPathLogFile);
            }
            set
            {
                try
                {
                    Configuration.Set(KeyLastPathLogFile, value);
                }
                catch (UnauthorizedAccessException)
                {
                    Configuration.ConfigSource.AutoSave = false;
                }
            }
        }

        public string[] LastGreisCommands
        {
            get
            {
                // Storing an array holding one empty string joins to "", which splits back to an
                // empty array, so a fresh configuration yields zero commands rather than one blank
                // entry.
                if (!KeyExists(KeyLastGreisCommands))
                    LastGreisCommands = new[] { string.Empty };
                // RemoveEmptyEntries discards the empty strings left between '|', '\r' and '\n'.
                // Example: {"a","b"} is stored as "a|\r\nb"; splitting on the three characters
                // gives "a","","","b", and removal leaves {"a","b"}. Empty commands in a saved
                // array are dropped the same way.
                return Configuration.GetString(KeyLastGreisCommands)
                    .Split(StringArraySeparator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            }
            set
            {
                try
                {
                    // string.Join throws ArgumentNullException for a null array, and only
                    // UnauthorizedAccessException is caught here, so a null assignment reaches the
                    // caller.
                    Configuration.Set(KeyLastGreisCommands, string.Join(StringArraySeparator, value));
                }
                catch (UnauthorizedAccessException)
                {
                    Configuration.ConfigSource.AutoSave = false;
                }
            }
        }

        public string LastPathLoadedScript
        {
            get
            {
                if (!KeyExists(KeyLastPathLoadedScript))
                    LastPathLoadedScript = DefaultLastPathLoadedScript;
                return Configuration.GetString(KeyLastPathLoadedScript);
            }
            set
            {
                try
                {
                    Configuration.Set(KeyLastPathLoadedScript, value);
                }
                catch (UnauthorizedAccessException)
                {
                    Configuration.ConfigSource.AutoSave = false;
                }
            }
        }
        public string LastPathLoadedFirmware
        {
            get
            {
                if (!KeyExists(KeyLastPathLoadedFirmware))
                    LastPathLoadedFirmware = DefaultLastPathLoadedFirmware;
                return Configuration.GetString(KeyLastPathLoadedFirmware);
            }
            set
            {
                try
                {
                    Configuration.Set(KeyLastPathLoadedFirmware, value);
                }
                catch (UnauthorizedAccessException)
                {
                    Configuration.ConfigSource.AutoSave = false;
                }
            }
        }
        public string LastPathUploadFile
        {
            get
            {
                if (!KeyExists(KeyLastPathUploadFile))
                    LastPathUploadFile = DefaultLastPathUploadFile;
                return Configuration.GetString(KeyLastPathUploadFile);
            }
            set
            {
                try
                {
                    Configuration.Set(KeyLastPathUploadFile, value);
                }
                catch (UnauthorizedAccessException)
                {
                    Configuration.ConfigSource.AutoSave = false;
                }
            }
        }

        public string LastStatisticFile
        {
            get
            {
                // The default is the Personal folder, computed inline rather than taken from a
                // field, even though the property holds a file path afterwards.
                if (!KeyExists(KeyLastPathRtStatistic))
                    LastStatisticFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                return Configuration.GetString(KeyLastPathRtStatistic);
            }
            set
            {
                try
                {
                    Configuration.Set(KeyLastPathRtStatistic, value);
                }
                catch (UnauthorizedAccessException)
                {
                    Configuration.ConfigSource.AutoSave = false;
                }
            }
        }

        public string LastRtFolder
        {
            get
            {
                if (!KeyExists(KeyLastPathRt))
                    LastRtFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                return Configuration.GetString(KeyLastPathRt);
            }
            set
            {
                try
                {
                    Configuration.Set(KeyLastPathRt, value);
                }
                catch (UnauthorizedAccessException)
                {
                    Configuration.ConfigSource.AutoSave = false;
                }
            }
        }

        public string TilesPosition
        {
            get
            {
                // Stored as free text; nothing here limits it to "Left" or any other value, so
                // readers must handle whatever string was saved.
                if (!KeyExists(KeyTilesPosition))
                    TilesPosition = DefaultTilesPosition;
                return Configuration.GetString(KeyTilesPosition);
            }
            set
            {
                try
                {
                    Configuration.Set(KeyTilesPosition, value);
                }
                catch (UnauthorizedAccessException)
                {
                    Configuration.ConfigSource.AutoSave = false;
                }
            }
        }

#pragma warning disable CA1002 // Do not expose generic lists

        public List<CustomMessageSet> CustomMessageSets
        {
            get
            {
                // A first read stores the empty default list as XML and then deserializes it back,
                // so even a fresh configuration returns its list through the XML path.
                if (!KeyExists(KeyCustomMessageSets))
                    CustomMessageSets = DefaultCustomMessageSets;
                // Each read parses the stored XML again, and edits to the returned list reach the
                // configuration only when the list is assigned back through the setter. The as
                // cast gives null if the deserialized object is not a List<CustomMessageSet>.
                return XmlUtilities.GetObjectFromXml(typeof(List<CustomMessageSet>), Configuration.GetString(KeyCustomMessageSets)) as List<CustomMessageSet>;
            }
            set
            {
                try
                {
                    // The whole list is serialized to one XML string and stored under a single
                    // key, so any change rewrites every set.
                    Configuration.Set(KeyCustomMessageSets, XmlUtilities.ObjectToXml(typeof(List<CustomMessageSet>), value));
                }
                catch (UnauthorizedAccessException)
                {
                    Configuration.ConfigSource.AutoSave = false;
                }
            }
        }

#pragma warning restore CA1002 // Do not expose generic lists

        public bool SpoofVisible
        {
            get
            {
                if (!KeyExists(KeySpoofVisible))
                    SpoofVisible = DefaultSpoofVisible;
                return Configuration.GetBoolean(KeySpoofVisible);
            }
            set
            {
                try
                {
                    // Set receives the bool as an object and stores its text form, which
                    // GetBoolean parses on the next read.
                    Configuration.Set(KeySpoofVisible, value);
                }
                catch (UnauthorizedAccessException)
                {
                    Configuration.ConfigSource.AutoSave = false;
                }
            }
        }

        /// <summary>
        /// The receiver's network password that the ad-hoc WLAN setup writes.
        /// </summary>
        public string WlanPassword
        {
            get
            {
                // The built-in default is stored on the first read; from then on the stored value
                // is returned, even if the default field later changes.
                if (!KeyExists(KeyWlanPassword))
                    WlanPassword = DefaultWlanPassword;
                return Configuration.GetString(KeyWlanPassword);
            }
            set
            {
                try
                {
                    Configuration.Set(KeyWlanPassword, value);
                }
                catch (UnauthorizedAccessException)
                {
                    Configuration.ConfigSource.AutoSave = false;
                }
            }
        }
    }
}
