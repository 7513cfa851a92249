/*
 * Reads string settings from three layered XML configuration files and writes changes back to only
 * one of them. Reload finds the entry assembly, or the assembly that built this object when there
 * is none. It opens that assembly's own .config file, then App.config.default and App.config in a
 * folder under the common application-data directory. The folder is named from the assembly's
 * company and product version info. Get looks a key up in App.config, then App.config.default,
 * then the assembly file's applicationSettings, and otherwise returns the caller's fallback. Set,
 * SetEnc and Remove edit App.config in memory only, and the typed getters parse Get's string.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Configuration;

namespace Norsalio.Common
{
    public class Configuration
    {
        /// <summary>
        /// Save writes only CustomConfigFile; the other two opened files are read from and never
        /// written back by this class.
        /// </summary>
        internal System.Configuration.Configuration AssemblyConfigFile;
        internal System.Configuration.Configuration AppConfigFile;
        internal System.Configuration.Configuration CustomConfigFile;

        /// <summary>
        /// AssemblySettings and AppSettings are assigned only when their file exists, so a Reload
        /// that finds the file gone leaves the collection from the previous load in place.
        /// </summary>
        internal KeyValueConfigurationCollection AppSettings;
        internal KeyValueConfigurationCollection CustomSettings;
        /// <summary>
        /// Holds only the first section inside the applicationSettings group; settings in any
        /// further sections are not seen by Get.
        /// </summary>
        internal SettingElementCollection AssemblySettings;
        /// <summary>
        /// Used by Reload in place of the entry assembly when Assembly.GetEntryAssembly returns
        /// null.
        /// </summary>
        internal Assembly CallingAssembly;
        // Set, SetEnc and Remove make changes that only Save writes; until then Get does not reload.
        private bool bModified = false;

        private readonly Logger logger = new Logger("Config");

        public Configuration()
        {
            // Read in the constructor, so it names the assembly whose code constructed this
            // object.
            CallingAssembly = Assembly.GetCallingAssembly();
            Reload();
        }

        public void Reload()
        {
            Assembly assemblyRef = Assembly.GetEntryAssembly() ?? CallingAssembly;
            // Get application data path and file.
            var vi = FileVersionInfo.GetVersionInfo(assemblyRef.Location);
            // Example: company C and product P give <CommonApplicationData>\C\P\ with a trailing
            // separator, which is why the file name is appended by plain string concatenation.
            string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                $@"{vi.CompanyName}\{vi.ProductName}\");
            string appDataFile = appDataPath + "App.config";

            // Read exe/dll.config
            string assemblyXmlFilename = assemblyRef.Location + ".config";
            if (File.Exists(assemblyXmlFilename))
            {
                ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap() { ExeConfigFilename = assemblyXmlFilename };
                AssemblyConfigFile = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                // If the applicationSettings group is absent, the null-conditional chain leaves
                // AssemblySettings null rather than throwing.
                AssemblySettings = ((ClientSettingsSection)AssemblyConfigFile.GetSectionGroup("applicationSettings")?.Sections[0])?.Settings;
            }

            // Read App.config.default
            string appDefaultFile = appDataFile + ".default";
            if (File.Exists(appDefaultFile))
            {
                ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap() { ExeConfigFilename = appDefaultFile };
                AppConfigFile = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                AppSettings = AppConfigFile.AppSettings?.Settings;
            }

            // Read App.config
            ExeConfigurationFileMap configMap = new ExeConfigurationFileMap() { ExeConfigFilename = appDataFile };
            // App.config is opened even when the file does not exist yet, giving an empty
            // collection that Set can add to and Save can create on disk.
            CustomConfigFile = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
            CustomSettings = CustomConfigFile.AppSettings?.Settings;
        }

        /// <summary>
        /// Writes only modified entries, then drops ConfigurationManager's cached appSettings
        /// section. Clearing bModified makes the next Get reload all three files from disk.
        /// </summary>
        public void Save()
        {
            // Save change.
            CustomConfigFile.Save(ConfigurationSaveMode.Modified);
            bModified = false;
            // Reload the changed settings.
            ConfigurationManager.RefreshSection(CustomConfigFile.AppSettings.SectionInformation.Name);
        }

        /// <summary>
        /// Replaces the value if App.config already has the key, otherwise adds it. Until Save, Get
        /// skips reloading, so it returns this unsaved value instead of discarding it.
        /// </summary>
        public void Set(string key, string value)
        {
            bModified = true;
            // modified
            if (CustomSettings != null & CustomSettings[key] != null)
            {
                CustomSettings[key].Value = value;
            }
            // add 
            else
            {
                CustomSettings.Add(key, value);
            }
        }

        /// <summary>
        /// A value that already starts with "enc:" is stored as given, so an encrypted value read
        /// back and set again is not encrypted twice. Any other value becomes "enc:" followed by
        /// the Base64 text from Utils.EncryptAES.
        /// </summary>
        public void SetEnc(string key, string value)
        {
            if (!value.StartsWith("enc:"))
            {
                value = "enc:" + Utils.EncryptAES(value);
            }
            bModified = true;
            // modified
            if (CustomSettings != null & CustomSettings[key] != null)
            {
                CustomSettings[key].Value = value;
            }
            // add 
            else
            {
                CustomSettings.Add(key, value);
            }
        }

        /// <summary>
        /// Removes the key from App.config only. If App.config.default or the assembly file also
        /// has the key, Get then returns their value instead of the fallback.
        /// </summary>
        public void Remove(string key)
        {
            bModified = true;
            // remove
            if (CustomSettings[key] != null)
            {
                CustomSettings.Remove(key);
            }
        }

        /// <summary>
        /// Example: with a key in both App.config ("2") and App.config.default ("1"), Get returns
        /// "2". After Remove of that key it returns "1", and with neither file holding the key it
        /// returns fallback.
        /// </summary>
        public string Get(string key, string fallback = "")
        {
            if (!bModified)
                Reload();
            string value = fallback;
            // Read from later change
            if ((CustomSettings != null) && (CustomSettings[key] != null))
            {
                return CustomSettings[key].Value;
            }
            // Read from previous change
            if ((AppSettings != null) && (AppSettings[key] != null))
            {
                return AppSettings[key].Value;
            }
            // Read from default
            if ((AssemblySettings != null) && (AssemblySettings.Get(key) != null))
            {
                // Assembly settings hold their value as XML, and InnerText yields its plain text
                // content.
                return AssemblySettings.Get(key).Value.ValueXml.InnerText;
            }
            return value;
        }

        /// <summary>
        /// Get is called without the caller's fallback, so a missing key gives "" and bool.Parse
        /// throws. The catch then returns fallback, as it does for text such as "1" that bool.Parse
        /// rejects.
        /// </summary>
        public bool GetBoolean(string key, bool fallback = false)
        {
            bool value = fallback;
            try
            {
                value = bool.Parse(Get(key));
            }
            catch { };
            return value;
        }

        /// <summary>
        /// "42" gives 42; "4.2", an empty string or a number beyond the Int32 range throws inside
        /// the try and returns fallback.
        /// </summary>
        public int GetInt(string key, int fallback = 0)
        {
            int value = fallback;
            try
            {
                value = int.Parse(Get(key));
            }
            catch { };
            return value;
        }

        /// <summary>
        /// Same pattern as GetInt with the Int64 range.
        /// </summary>
        public long GetLong(string key, long fallback = 0)
        {
            long value = fallback;
            try
            {
                value = long.Parse(Get(key));
            }
            catch { };
            return value;
        }

        /// <summary>
        /// Strips the "enc:" prefix and decrypts the rest; unprefixed values pass through
        /// unchanged. Any decryption failure, such as a bad Base64 string or a different key,
        /// returns fallback.
        /// </summary>
        public string GetEnc(string key, string fallback = "")
        {
            string value = fallback;
            try
            {
                string tmpValue = Get(key);
                if (tmpValue.StartsWith("enc:"))
                {
                    value = Utils.DecryptAES(tmpValue.Substring("enc:".Length));
                }
                else
                {
                    value = tmpValue;
                }
            }
            catch { }
            return value;
        }
    }
}
