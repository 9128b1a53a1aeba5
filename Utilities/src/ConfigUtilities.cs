/*
 * Works out per-machine (CommonApplicationData) and per-user (ApplicationData) folders under
 * Constants.AppPath and the running executable's name, and opens or creates Nini XML config files
 * with a named section in them. CreateConfig(section) prefers the machine-wide file when it exists
 * and falls back to the per-user file when access is denied. The "Controllers" section uses a file
 * named after the application, and every other section uses a file named after the section. Errors
 * other than access denial are logged and rethrown as DravirixNetException.
 */
using System.IO;
using System.Reflection;
using System.Security.AccessControl;

using LocalResources.Properties;

using Nini.Config;

namespace Utilities
{
    public static class ConfigUtilities
    {
        /// <summary>
        /// Example: for an executable named App this is the common application data folder, then
        /// "DRAVIRIX NET", then App.
        /// </summary>
        public static string AppDataPath
        {
            get
            {
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData)
                    + System.IO.Path.DirectorySeparatorChar
                    + Constants.AppPath + System.IO.Path.DirectorySeparatorChar + AppName;
            }
        }
        public static string AppDataPathLocal
        {
            get
            {
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData)
                    + System.IO.Path.DirectorySeparatorChar
                    + Constants.AppPath + System.IO.Path.DirectorySeparatorChar + AppName;
            }
        }

        /// <summary>
        /// The serial port list is kept only in the per-user folder.
        /// </summary>
        public static string SerialJsonConfigName
        {
            get
            {
                return System.IO.Path.Combine(AppDataPathLocal, "serial_ports.json");
            }
        }

        public static string AppName
        {
            get
            {
                // Uses the entry assembly, so each executable gets its own folder and file.
                // GetEntryAssembly is null in some hosts (unmanaged callers, test runners); the
                // Utilities assembly names the folder then.
                return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name;
            }
        }
        /// <summary>
        /// Unlike AppName, this always names the Utilities assembly, whatever executable loaded it.
        /// </summary>
        public static string AsmName
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Name;
            }
        }

        /// <summary>
        /// The folder and the file share the application name, for example ...\DRAVIRIX
        /// NET\App\App.xml.
        /// </summary>
        public static string ConfigFileName
        {
            get
            {
                return AppDataPath + System.IO.Path.DirectorySeparatorChar + AppName + ".xml";
            }
        }

        public static string ConfigFileNameLocal
        {
            get
            {
                return AppDataPathLocal + System.IO.Path.DirectorySeparatorChar + AppName + ".xml";
            }
        }

        /// <summary>
        /// Section files sit beside the application file in the same per-application folder, for
        /// example ...\DRAVIRIX NET\App\Serial.xml.
        /// </summary>
        public static string ConfigAsmFileName(string configSectionName)
        {
            return AppDataPath + System.IO.Path.DirectorySeparatorChar + configSectionName + ".xml";
        }

        public static string ConfigAsmFileNameLocal(string configSectionName)
        {
            return AppDataPathLocal + System.IO.Path.DirectorySeparatorChar + configSectionName + ".xml";
        }

        public static IConfig CreateConfig(string configSectionName)
        {
            // Only the "Controllers" section maps to the application-named file.
            var file = configSectionName == "Controllers" ? ConfigFileName : ConfigAsmFileName(configSectionName);
            var fileLocal = configSectionName == "Controllers" ? ConfigFileNameLocal : ConfigAsmFileNameLocal(configSectionName);


            IConfig ret;
            // The machine-wide file is never created here; when it is missing, the per-user file
            // is opened or created instead.
            if (!File.Exists(file))
            {
                ret = CreateConfig(AppDataPathLocal, fileLocal, configSectionName);
                // A null result means access to the per-user file was denied, and with no machine
                // file to fall back on, this becomes an exception.
                if (ret == null)
                {
                    var jex = new DravirixNetException(Resources.ConfigCreateUnSuccess);
                    Logger.TraceError(jex);
                    throw jex;
                }
            }
            else
            {
                ret = CreateConfig(AppDataPath, file, configSectionName);
                if (ret == null)
                {
                    // The machine file exists but access to it is denied; the per-user result is
                    // returned even when it is null too.
                    ret = CreateConfig(AppDataPathLocal, fileLocal, configSectionName);
                }
            }
            return ret;
        }

        /// <summary>
        /// Creates the file and folder if needed, opens the file and makes sure the section exists.
        /// Returns null only on UnauthorizedAccessException; any other error is logged and rethrown
        /// wrapped in DravirixNetException.
        /// </summary>
        public static IConfig CreateConfig(string appDataFolder, string configFile, string configSectionName)
        {
            IConfig ret;
            try
            {
                if (!File.Exists(configFile))
                {
                    CreateConfigFile(appDataFolder, configFile);
                }
                // A file with protected access rules is opened without AutoSave, so changes stay
                // in memory and are not written back.
                // Where access rules cannot be read (Mono throws PlatformNotSupportedException),
                // the file counts as not protected.
                FileSecurity fileinfo = null;
                try { fileinfo = File.GetAccessControl(configFile); } catch (System.PlatformNotSupportedException) { }
                var source = new XmlConfigSource(configFile) { AutoSave = !(fileinfo?.AreAccessRulesProtected ?? false) };
                // A missing section is added so that the lookup on the next line never yields
                // null.
                if (source.Configs[configSectionName] == null) source.Configs.Add(configSectionName);
                ret = source.Configs[configSectionName];
                Logger.TraceInfo(string.Format("{0} {1} - {2}", Resources.ConfigReadSuccess, configFile, configSectionName));
            }
            catch (System.UnauthorizedAccessException)
            {
                return null;
            }
            catch (System.Exception ex)
            {
                var jex = new DravirixNetException(Resources.ConfigReadUnSuccess, ex);
                Logger.TraceError(jex);
                throw jex;
            }
            return ret;
        }

        /// <summary>
        /// Both arguments are required. The folder is created first so that saving the empty XML
        /// source has somewhere to write. Failures are wrapped in DravirixNetException but not
        /// logged here.
        /// </summary>
        public static void CreateConfigFile(string configDirectoryName, string configFullFilePath)
        {
            if (string.IsNullOrEmpty(configDirectoryName))
                throw new System.ArgumentNullException("configDirectoryName");
            if (string.IsNullOrEmpty(configFullFilePath))
                throw new System.ArgumentNullException("configFullFilePath");
            try
            {
                if (!Directory.Exists(configDirectoryName))
                    Directory.CreateDirectory(configDirectoryName);

                var source = new XmlConfigSource();
                source.Save(configFullFilePath);
            }
            catch (System.Exception ex)
            {
                var jex = new DravirixNetException(Resources.ConfigCreateUnSuccess, ex);
                throw jex;
            }
        }
        /// <summary>
        /// Reads every public property of `type` on `instance` through reflection. A property that
        /// throws, that does not belong to the instance's type, or that is an indexer needing
        /// arguments is logged and skipped, so the loop always reaches the remaining properties.
        /// </summary>
        public static void GenerateAllKeys(IConfig instance, System.Type type)
        {
            foreach (var property in type.GetProperties())
            {
                try
                {
                    property.GetValue(instance, System.Reflection.BindingFlags.Instance, null, null, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (System.Exception ex)
                {
                    Logger.TraceError(ex);
                }
            }
        }
    }
}
