using RalriNia.Controller.Services;
using RalriNia.Model.Enums;
using RalriNia.Model.Setting;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;

namespace RalriNia.Controller.Utilities
{
    /// <summary>
    /// The program's settings: one shared instance, read from a JSON file beside the program on
    /// first use. The pages change it and then save it.
    /// </summary>
    public static class SettingsUtility
    {
        private static string settingsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.json");
        private static ProgramSettings settings;

        /// <summary>
        /// The settings file; setting it drops the loaded instance so the next GetSettings reads it.
        /// </summary>
        public static string SettingsPath
        {
            get => settingsPath;
            set
            {
                settingsPath = value;
                settings = null;
            }
        }

        /// <summary>
        /// The shared settings, loaded from the file the first time. A missing file or entry gives
        /// the default; a file that can't be read is logged and gives the defaults.
        /// </summary>
        public static ProgramSettings GetSettings()
        {
            if (settings == null)
            {
                ProgramSettings loaded = GetDefaults();
                try
                {
                    if (File.Exists(settingsPath))
                    {
                        // Populating the defaults keeps every value the file lacks, groups included.
                        JsonConvert.PopulateObject(File.ReadAllText(settingsPath), loaded);
                    }
                }
                catch (Exception ex)
                {
                    LoggerService.LogError(ex, "Failed to read the settings file " + settingsPath);
                    loaded = GetDefaults();
                }
                settings = loaded;
            }
            return settings;
        }

        public static void SaveSettings()
        {
            SaveSettings(GetSettings());
        }

        /// <summary>
        /// Writes the given settings to the file.
        /// </summary>
        public static void SaveSettings(ProgramSettings settings)
        {
            File.WriteAllText(settingsPath, JsonConvert.SerializeObject(settings, Formatting.Indented));
        }

        /// <summary>
        /// Russian, no autorun, and every group but the smart scan itself selected for the smart scan.
        /// </summary>
        private static ProgramSettings GetDefaults()
        {
            return new ProgramSettings()
            {
                Lang = "ru",
                IsAutoRun = false,
                GroupForSmartScan = Enum.GetValues<EnumCleanerMenu>()
                    .Where(x => x != EnumCleanerMenu.SmartScan)
                    .ToDictionary(x => x, x => true)
            };
        }
    }
}
