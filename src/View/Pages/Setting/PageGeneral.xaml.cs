/*
 * Edits the autorun and interface language settings. On load, the checkbox and the language list
 * are filled from SettingsUtility.GetSettings(). On unload, the checkbox value is written back,
 * the current user's Run registry entry is added or removed to match, and the settings are saved.
 * A language change only updates the setting and shows a restart hint.
 */
using RalriNia.Controller.Cleaners;
using RalriNia.Controller.Services;
using RalriNia.Controller.Utilities;
using RalriNia.Model.Setting;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace RalriNia.View.Pages.Setting
{
    /// <summary>
    /// Логика взаимодействия для PageGeneral.xaml
    /// </summary>
    public partial class PageGeneral : Page
    {
        private ProgramSettings programSettings;

        public PageGeneral(ProgramSettings programSettings)
        {
            InitializeComponent();

            this.programSettings = programSettings;
            this.Loaded += Page_Loaded;
            this.Unloaded += Page_Unloaded;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            chIsAutoRun.IsChecked = SettingsUtility.GetSettings().IsAutoRun;
            LoadLanguages();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Runs on every unload, so the Run entry is written or deleted each time the page is
            // left, not only when the box changed.
            SettingsUtility.GetSettings().IsAutoRun = (bool)chIsAutoRun.IsChecked;

            if (chIsAutoRun.IsChecked == true)
            {
                AddToStartup("RalriNia");
            }
            else
            {
                RemoveFromStartup("RalriNia");
            }

            SettingsUtility.SaveSettings();
        }

        /// <summary>
        /// Добавляет приложение в автозапуск.
        /// </summary>
        /// <param name="appName">Имя приложения, которое будет использоваться в реестре.</param>
        private void AddToStartup(string appName)
        {
            // The path of the running executable becomes the value under the Run key, so Windows
            // starts this exact file when the user logs on.
            string? exePath = Process.GetCurrentProcess().MainModule.FileName;
            if (!File.Exists(exePath))
            {
                LoggerService.LogError("Executable file not found.");
                return;
            }

            using RegistryKey? key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
            // OpenSubKey returns null when the key cannot be opened; the writable flag passed
            // above lets SetValue work.
            if (key != null)
            {
                try
                {
                    key.SetValue(appName, exePath);
                }
                catch (Exception ex)
                {
                    LoggerService.LogError(ex, "Error adding to startup");
                }
                finally
                {
                    key.Close();
                }
            }
            else
            {
                LoggerService.LogError("Failed to open registry key");
            }
        }

        /// <summary>
        /// Удаляет приложение из автозапуска.
        /// </summary>
        /// <param name="appName">Имя приложения, которое будет использоваться в реестре.</param>
        private void RemoveFromStartup(string appName)
        {
            RegistryKey? key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
            if (key != null)
            {
                try
                {
                    // DeleteValue throws for a name that does not exist, so the value is checked
                    // first, and removing an absent entry does nothing.
                    if (key.GetValue(appName) != null)
                    {
                        key.DeleteValue(appName);
                    }
                }
                catch (Exception ex)
                {
                    LoggerService.LogError(ex, "Error removing from startup.");
                }
                finally
                {
                    key.Close();
                }
            }
            else
            {
                LoggerService.LogError("Failed to open registry key.");
            }
        }

        private void LoadLanguages()
        {
            // Items are shown by Value and selected by Key, so the stored Lang is preselected only
            // when it equals one of the Keys.
            cbLanguage.ItemsSource = new ConfigCleaner().dictAvailableUILangs;
            cbLanguage.DisplayMemberPath = "Value";
            cbLanguage.SelectedValuePath = "Key";

            // The handler is detached while the saved language is preselected, so loading the page
            // does not count as a change or show the restart hint.
            cbLanguage.SelectionChanged -= cbLanguage_SelectionChanged;
            cbLanguage.SelectedValue = SettingsUtility.GetSettings().Lang;
            cbLanguage.SelectionChanged += cbLanguage_SelectionChanged;
        }

        private void cbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue is the Key. The new language is saved by the SaveSettings call in
            // Page_Unloaded and takes effect after a restart.
            if (cbLanguage.SelectedValue is string selectedLanguage)
            {
                SettingsUtility.GetSettings().Lang = selectedLanguage;
                tbNeedRestartProgram.Visibility = Visibility.Visible;
            }
        }
    }
}
