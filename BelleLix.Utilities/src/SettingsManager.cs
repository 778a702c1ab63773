/*
 * Keeps one ApplicationSettings object for the process. OnStartup replaces it with the one read
 * from settings.xml in the application data folder. The ApplicationSettings getter creates
 * defaults when nothing was read, and OnExit goes through Settings.Save to write the current
 * object back with the framework's XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace BelleLix.Utilities
{
    /// <summary>
    /// The user's settings that last between runs.
    /// </summary>
    public class ApplicationSettings
    {
        public ApplicationSettings()
        {
            // The serializer builds the object through this constructor, so a file without the
            // list still gives an empty list rather than null.
            RecentFilesList = new List<string>();
        }

        public List<string> RecentFilesList { get; set; }
    }

    /// <summary>
    /// Loads the settings file at start and writes it back at exit.
    /// </summary>
    public static class SettingsManager
    {
        private static ApplicationSettings _settings;

        public static ApplicationSettings ApplicationSettings
        {
            get { return _settings ?? (_settings = new ApplicationSettings()); }
        }

        internal static string FilePath
        {
            // Reading ApplicationDataPath creates that folder, so File.Create in Save has a folder
            // to write into.
            get { return Path.Combine(PathConstants.ApplicationDataPath, "settings.xml"); }
        }

        public static void OnStartup()
        {
            // Cleared first, so a missing or unreadable file leaves the getter to create fresh
            // defaults.
            _settings = null;
            if (!File.Exists(FilePath))
            {
                return;
            }

            try
            {
                using (FileStream stream = File.OpenRead(FilePath))
                {
                    _settings = (ApplicationSettings)new XmlSerializer(typeof(ApplicationSettings)).Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                // The field is assigned only after a full read, so a failed read keeps it null and
                // defaults are used.
                Log.Warning("Settings could not be read: {0}", ex.Message);
            }
        }

        public static void OnExit()
        {
            Settings.Save();
        }
    }

    /// <summary>
    /// Writes the current settings to the settings file.
    /// </summary>
    public static class Settings
    {
        public static void Save()
        {
            try
            {
                using (FileStream stream = File.Create(SettingsManager.FilePath))
                {
                    new XmlSerializer(typeof(ApplicationSettings)).Serialize(stream, SettingsManager.ApplicationSettings);
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Settings could not be saved: {0}", ex.Message);
            }
        }
    }
}
