/*
 * Checks SettingsUtility's saving, loading and defaults against a settings.json in a temp folder.
 * The constructor points the static SettingsPath at that file and Dispose restores the previous
 * path, so tests never touch the real settings. Missing entries and groups fall back to defaults
 * (Russian, no auto-run, every group except SmartScan checked), and an unreadable file is logged
 * and yields the defaults.
 */
using RalriNia.Controller.Utilities;
using RalriNia.Model.Enums;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace RalriNia.Tests
{
    public sealed class SettingsTests : IDisposable
    {
        private readonly TempFolder temp = new TempFolder();
        /// <summary>
        /// Captured before the constructor changes it, so Dispose can restore it.
        /// </summary>
        private readonly string savedSettingsPath = SettingsUtility.SettingsPath;
        private readonly string settingsPath;

        public SettingsTests()
        {
            settingsPath = Path.Combine(temp.Root, "settings.json");
            // Setting the path here also means the first GetSettings in each test reads this file,
            // or its absence.
            SettingsUtility.SettingsPath = settingsPath;
        }

        public void Dispose()
        {
            SettingsUtility.SettingsPath = savedSettingsPath;
            temp.Dispose();
        }

        [Fact]
        public void SettingsChangedThroughTheSharedInstanceAreSavedAndReadBack()
        {
            // As the pages do: change the shared instance, then save it.
            SettingsUtility.GetSettings().Lang = "en";
            SettingsUtility.GetSettings().IsAutoRun = true;
            SettingsUtility.GetSettings().GroupForSmartScan[EnumCleanerMenu.Mails] = false;
            SettingsUtility.SaveSettings();

            SettingsUtility.SettingsPath = settingsPath; // drops the loaded instance
            var settings = SettingsUtility.GetSettings();

            Assert.Equal("en", settings.Lang);
            Assert.True(settings.IsAutoRun);
            Assert.False(settings.GroupForSmartScan[EnumCleanerMenu.Mails]);
            // Untouched groups keep their default of true.
            Assert.True(settings.GroupForSmartScan[EnumCleanerMenu.Browsers]);
        }

        [Theory]
        [InlineData(null, "ru", null)] // no file
        [InlineData("{ \"IsAutoRun\": false }", "ru", null)] // entries missing
        [InlineData("{ \"Lang\": \"en\", \"GroupForSmartScan\": { \"Mails\": false } }", "en", "Mails")] // groups missing
        public void MissingValuesGetTheDefaults(string json, string lang, string uncheckedGroup)
        {
            if (json != null)
                File.WriteAllText(settingsPath, json);

            var settings = SettingsUtility.GetSettings();

            Assert.Equal(lang, settings.Lang);
            Assert.False(settings.IsAutoRun);
            // Every group but SmartScan is expected, and only the one named in the file is false.
            var expected = Enum.GetValues<EnumCleanerMenu>().Where(x => x != EnumCleanerMenu.SmartScan)
                .ToDictionary(x => x, x => x.ToString() != uncheckedGroup);
            // Sorted by key so the comparison ignores dictionary order.
            Assert.Equal(expected.OrderBy(x => x.Key), settings.GroupForSmartScan.OrderBy(x => x.Key));
        }

        [Fact]
        public void UnreadableFileIsLoggedAndGivesTheDefaults()
        {
            File.WriteAllText(settingsPath, "{ \"Lang\": \"en\", not json");

            var settings = SettingsUtility.GetSettings();
            // Shutting NLog down writes the log file so it can be read below.
            NLog.LogManager.Shutdown();

            // "en" in the broken file is not applied; the whole file falls back to the defaults.
            Assert.Equal("ru", settings.Lang);
            Assert.All(settings.GroupForSmartScan.Values, Assert.True);

            // TempFolder sends the log to its own logs folder, which must hold exactly one file
            // naming the settings path.
            string log = File.ReadAllText(Directory.GetFiles(temp.Logs).Single());
            Assert.Contains(settingsPath, log);
        }
    }
}
