/*
 * Holds the application's saved settings in one lazily created shared instance. Its properties
 * read and write keys in a Nini configuration section named after the assembly that contains this
 * class. Every getter first checks for its key with a case-insensitive scan. When the key is
 * absent, the getter assigns its default through the matching setter, so the key exists before the
 * typed read that follows. Every setter writes with Configuration.Set and, on
 * UnauthorizedAccessException, switches off AutoSave on the configuration source instead of
 * rethrowing, so later Set calls no longer save automatically. List settings are stored as XML
 * strings through XmlUtilities and rebuilt on each read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Nini;
using Nini.Config;
using Utilities;
using ConfigUtilities = Utilities.ConfigUtilities;
using XmlUtilities = Utilities.XmlUtilities;

namespace Controllers
{
	public sealed class Config
	{
		/// <summary>
		/// Lazy&lt;T&gt; built from a factory defaults to thread-safe, run-once creation, so
		/// concurrent first reads of Instance still share one Config and one call to
		/// ConfigUtilities.CreateConfig.
		/// </summary>
		private static readonly Lazy<Config> lazy = new Lazy<Config>(() => new Config());
		public static Config Instance { get { return lazy.Value; } }

		/// <summary>
		/// Both last-path defaults resolve the user's Personal folder when the instance is
		/// constructed, not when the default is first written.
		/// </summary>
		private readonly String DefaultLastPathLogFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		private const string KeyLastPathLogFile = "LastPathLogFile";

		private readonly String DefaultLastPathScriptFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		private const string KeyLastPathScriptFile = "LastPathScriptFile";

		private const string KeyTerminalIsEscapeSeq = "TerminalIsEscapeSeq";
		private readonly Boolean DefaultTerminalIsEscapeSeq = false;


		private const string KeyTerminalIsEndline = "TerminalIsEndline";
        private readonly Boolean DefaultTerminalIsEndline = true;

		private const string KeyOptionsCount = "OptionsCount";
		private const Int32 DefaultOptionsCount = 300;


		private const string KeyFirstStart = "FirstStart";
		private const Boolean DefaultFirstStart = true;

        /// <summary>
        /// This list is written through the LastTerminalCommands setter the first time the key is
        /// missing, so the stored history then starts with this one entry.
        /// </summary>
        private readonly List<string> DefaultLastTerminalCommands = new List<string>(new[] { "%%" });
        private readonly string KeyLastTerminalCommands = "LastTerminalCommands";

        private readonly string KeyLastTcpConnections = "LastTcpConnections";
        /// <summary>
        /// An empty list, so the first read stores the XML form of an empty list.
        /// </summary>
        private readonly List<Controllers.Connections.TcpPort> DefaultLastTcpConnections = new List<Controllers.Connections.TcpPort>();

		private readonly string DefaultFwUri = "http://firmware.example/cgi-bin/gnss/cgi";
		private const string KeyFwUri = "FwUri";

		private readonly string DefaultOafUri = "http://oaf.example/services/OAFService";
		private const string KeyOafUri = "OafUri";

		private const string KeyFwCredential = "FwCredential";
	    private readonly string DefaultFwCredential = "FW_USER:FW_PASSWORD";

		/// <summary>
		/// From here on, the default constants carry a Key prefix and a Default suffix; they hold
		/// values, not key names.
		/// </summary>
		private const string KeyWindowSizeInitialized = "WindowSizeInitialized";
		private const Boolean KeyWindowSizeInitializedDefault = false;

		private const string KeyWindowSizeWidth = "WindowSizeWidth";
		private const Int32 KeyWindowSizeWidthDefault = 800;

		private const string KeyWindowSizeHeight = "WindowSizeHeight";
		private const Int32 KeyWindowSizeHeightDefault = 600;

		private const string KeyWindowFullScreen = "WindowSizeFullScreen";
		private const Boolean KeyWindowFullScreenDefault = false;

		private const string KeyOmegaBltBlock = "OmegaBltBlock";
		private const Int32 KeyOmegaBltBlockDefault = 1024;

		/// <summary>
		/// There is no default constant here: the CalibTestFolder getter builds its default path
		/// each time the key is missing.
		/// </summary>
		private const string KeyCalibTestFolder = "CalibTestFolder";

	    private const string KeyDevelopment = "Development";
	    private const Boolean DefaultDevelopment = false;

	    private const string KeyWriteBlockSize = "WriteBlockSize";
	    private const Int32 DefaultWriteBlockSize = 0;

		private readonly List<Dictionary<String, String>> DefaultLastSerials = new List<Dictionary<String, String>>();
		private const string KeyLastSerials = "LastSerials";

		private Config()
		{
			// The section is fetched once here, and every property afterwards works on this same
			// IConfig.
			Configuration = ConfigUtilities.CreateConfig(ConfigSectionName);
		}

		#region Standart Properties

		public IConfig Configuration { get; private set; }

		static string ConfigSectionName
		{
			// The assembly's simple name, without version or culture, so the section follows the
			// assembly that contains Config rather than the running executable.
			get { return typeof(Config).Assembly.GetName().Name; }
		}

		/// <summary>
		/// A relative path, so it resolves against the process's current directory when used, e.g.
		/// Resources\Exec on Windows.
		/// </summary>
		public static String ExecutableDirectoryName { get { return Path.Combine("Resources", "Exec"); } }

		public Boolean KeyExists(String keyName)
		{
			// Lowers both names with the current culture and scans every key on each call, so each
			// getter costs one pass over the section; KeyExists("firststart") finds a stored
			// FirstStart.
			return Configuration.GetKeys().Any(key => key.ToLower(CultureInfo.CurrentCulture) == keyName.ToLower(CultureInfo.CurrentCulture));
		}

        public string LastPathLogFile
        {
			get
			{
                // Assigning through the property rather than calling Configuration.Set directly
                // keeps the first write identical to a caller's write, including the AutoSave
                // fallback.
                if (!KeyExists(KeyLastPathLogFile))
                    LastPathLogFile = DefaultLastPathLogFile;
                return Configuration.GetString(KeyLastPathLogFile);
			}
			set
			{
			    // Set can throw UnauthorizedAccessException when AutoSave tries to write a
			    // protected file; turning AutoSave off keeps later changes in the configuration
			    // without another save attempt, instead of failing on each one.
			    try
			    {
			        Configuration.Set(KeyLastPathLogFile, value);
			    }
			    catch(UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}

		public string LastPathScriptFile
		{
			get
			{
				if (!KeyExists(KeyLastPathScriptFile))
					LastPathScriptFile = DefaultLastPathScriptFile;
				return Configuration.GetString(KeyLastPathScriptFile);
			}
			set
			{
			    try
			    {
			        Configuration.Set(KeyLastPathScriptFile, value);
			    }
			    catch(UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}

		public Boolean TerminalIsEscapeSeq
		{
			get
			{
				if (!KeyExists(KeyTerminalIsEscapeSeq))
					TerminalIsEscapeSeq = DefaultTerminalIsEscapeSeq;
				return Configuration.GetBoolean(KeyTerminalIsEscapeSeq);
			}
			set 
			{
			    try
			    {
			        Configuration.Set(KeyTerminalIsEscapeSeq, value);
			    }
			    catch (UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}

		public Boolean TerminalIsEndline
		{
			get
			{
				// Unlike TerminalIsEscapeSeq, this flag defaults to true, so it is on for a fresh
				// configuration.
				if (!KeyExists(KeyTerminalIsEndline))
					TerminalIsEndline = DefaultTerminalIsEndline;
				return Configuration.GetBoolean(KeyTerminalIsEndline);
			}
			set 
			{
			    try
			    {
			        Configuration.Set(KeyTerminalIsEndline, value);
			    }
			    catch (UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}

		public List<String> LastTerminalCommands
		{
			get
			{
				if (!KeyExists(KeyLastTerminalCommands))
					LastTerminalCommands = DefaultLastTerminalCommands;
				// The list is rebuilt from the stored XML string on each read, and the as cast
				// yields null if the XML describes another type; edits to a returned list are kept
				// only when the list is assigned back through the setter.
				return XmlUtilities.GetObjectFromXml(typeof(List<String>), Configuration.GetString(KeyLastTerminalCommands)) as List<String>;
			}
			set 
			{
			    try
			    {
			        // Serialization runs inside the try, but only UnauthorizedAccessException is
			        // caught, so a serialization error reaches the caller.
			        var obj = XmlUtilities.ObjectToXml(typeof(List<String>), value);
			        Configuration.Set(KeyLastTerminalCommands, obj);
			    }
			    catch (UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}

        public List<Controllers.Connections.TcpPort> LastTcpConnections
        {
            get
            {
                if (!KeyExists(KeyLastTcpConnections))
                    LastTcpConnections = DefaultLastTcpConnections;
                // Same XML round trip as LastTerminalCommands, typed as a list of TcpPort.
                var xml = Configuration.GetString(KeyLastTcpConnections);
                return XmlUtilities.GetObjectFromXml(typeof(List<Controllers.Connections.TcpPort>), xml) as List<Controllers.Connections.TcpPort>;
            }
            set
            {
			    try
			    {
			        var obj = XmlUtilities.ObjectToXml(typeof(List<Controllers.Connections.TcpPort>), value);
			        Configuration.Set(KeyLastTcpConnections, obj);
			    }
			    catch (UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}

		public Int32 OptionsCount
		{
			get
			{
				if (!KeyExists(KeyOptionsCount))
					OptionsCount = DefaultOptionsCount;
				return Configuration.GetInt(KeyOptionsCount);
			}
			set 
			{
			    try
			    {
			        Configuration.Set(KeyOptionsCount, value);
			    }
			    catch (UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}


		public Boolean FirstStart
		{
			get 
			{ 
				// Defaults to true, so a configuration without this key reports a first start
				// until some caller stores false.
				if (!KeyExists(KeyFirstStart))
								FirstStart = DefaultFirstStart;
				return Configuration.GetBoolean(KeyFirstStart); 
			}
			set
			{
			    try
			    {
			        Configuration.Set(KeyFirstStart, value);
			    }
			    catch (UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}

		public String FwUri
		{
			get
			{
				// The built-in address is stored on first read; after that only the stored value
				// is returned, even if the built-in default changes.
				if (!KeyExists(KeyFwUri))
					FwUri = DefaultFwUri;
				return Configuration.GetString(KeyFwUri);
			}
			set
			{
			    try
			    {
			        Configuration.Set(KeyFwUri, value);
			    }
			    catch (UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}

		/// <summary>
		/// Address of the receiver options (OAF) service.
		/// </summary>
		public String OafUri
		{
			get
			{
				if (!KeyExists(KeyOafUri))
					OafUri = DefaultOafUri;
				return Configuration.GetString(KeyOafUri);
			}
			set
			{
			    try
			    {
			        Configuration.Set(KeyOafUri, value);
			    }
			    catch (UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}

		public String FwCredential
		{
			get
			{
				// Kept as a single string value; nothing here splits or transforms it.
				if(!KeyExists(KeyFwCredential))
					FwCredential = DefaultFwCredential;
				return Configuration.GetString(KeyFwCredential);
			}
			set
			{
			    try
			    {
			        Configuration.Set(KeyFwCredential, value);
			    }
			    catch (UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}

		public Boolean WindowSizeInitialized
		{
			get
			{
				// Starts false; the window width and height below default to 800 by 600, and full
				// screen defaults to false.
				if (!KeyExists(KeyWindowSizeInitialized))
					WindowSizeInitialized = KeyWindowSizeInitializedDefault;
				return Configuration.GetBoolean(KeyWindowSizeInitialized);
			}
			set 
			{
			    try
			    {
			        Configuration.Set(KeyWindowSizeInitialized, value);
			    }
			    catch (UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}
		
		public Int32 WindowSizeWidth
		{
			get
			{
				if (!KeyExists(KeyWindowSizeWidth))
					WindowSizeWidth = KeyWindowSizeWidthDefault;
				return Configuration.GetInt(KeyWindowSizeWidth);
			}
			set 
			{
			    try
			    {
			        Configuration.Set(KeyWindowSizeWidth, value);
			    }
			    catch (UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}
		
		public Int32 WindowSizeHeight
		{
			get
			{
				if (!KeyExists(KeyWindowSizeHeight))
					WindowSizeHeight = KeyWindowSizeHeightDefault;
				return Configuration.GetInt(KeyWindowSizeHeight);
			}
			set 
			{
			    try
			    {
			        Configuration.Set(KeyWindowSizeHeight, value);
			    }
			    catch (UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}

		public Boolean WindowSizeFullScreen
		{
			get
			{
				if (!KeyExists(KeyWindowFullScreen))
					WindowSizeFullScreen = KeyWindowFullScreenDefault;
				return Configuration.GetBoolean(KeyWindowFullScreen);
			}
			set 
			{
			    try
			    {
			        Configuration.Set(KeyWindowFullScreen, value);
			    }
			    catch (UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}

		public Int32 OmegaBltBlock
		{
			get
			{
				if (!KeyExists(KeyOmegaBltBlock))
					OmegaBltBlock = KeyOmegaBltBlockDefault;
				return Configuration.GetInt(KeyOmegaBltBlock);
			}
			set 
			{
			    try
			    {
			        Configuration.Set(KeyOmegaBltBlock, value);
			    }
			    catch (UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}

		public String CalibTestFolder
		{
			get
			{
				// The default is rebuilt on each missing-key read from the roaming ApplicationData
				// folder joined with Constants.AppPath.
				if (!KeyExists(KeyCalibTestFolder))
					CalibTestFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Constants.AppPath);
				return Configuration.GetString(KeyCalibTestFolder);
			}
			set 
			{
			    try
			    {
			        Configuration.Set(KeyCalibTestFolder, value);
			    }
			    catch (UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}

	    public Boolean Development
		{
			get
			{
				if (!KeyExists(KeyDevelopment))
                    Development = DefaultDevelopment;
				return Configuration.GetBoolean(KeyDevelopment);
			}
			set 
			{
			    try
			    {
			        Configuration.Set(KeyDevelopment, value);
			    }
			    catch (UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}

	    public Int32 WriteBlockSize
		{
			get
			{
                // The default 0 is stored like any other value, so KeyExists turns true after the
                // first read even though the number is zero.
                if (!KeyExists(KeyWriteBlockSize))
                    WriteBlockSize = DefaultWriteBlockSize;
                return Configuration.GetInt(KeyWriteBlockSize);
			}
			set 
			{
			    try
			    {
			        Configuration.Set(KeyWriteBlockSize, value);
			    }
			    catch (UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}

		public List<Dictionary<String, String>> LastSerials
		{
			get
			{
				// Each list item is a string-to-string dictionary; the whole list goes through the
				// same XML serialization as the other list settings.
				if (!KeyExists(KeyLastSerials))
					LastSerials = DefaultLastSerials;
				var xml = Configuration.GetString(KeyLastSerials);
				return XmlUtilities.GetObjectFromXml(typeof(List<Dictionary<String, String>>), xml) as List<Dictionary<String, String>>;
			}
			set
			{
			    try
			    {
			        var obj = XmlUtilities.ObjectToXml(typeof(List<Dictionary<String, String>>), value);
			        Configuration.Set(KeyLastSerials, obj);
			    }
			    catch (UnauthorizedAccessException)
			    {
			        Configuration.ConfigSource.AutoSave = false;
			    }
			}
		}
		#endregion
	}
}
