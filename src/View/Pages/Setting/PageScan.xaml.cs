/*
 * Lets the user choose which garbage groups the smart scan includes. On load, every group except
 * SmartScan gets its checkbox from the GroupForSmartScan dictionary in settings. On unload, each
 * checkbox is written back under its group's Tag and the settings are saved.
 */
using RalriNia.Controller.Cleaners;
using RalriNia.Controller.Utilities;
using RalriNia.Model;
using RalriNia.Model.Setting;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RalriNia.View.Pages.Setting
{
    /// <summary>
    /// Логика взаимодействия для PageScan.xaml
    /// </summary>
    public partial class PageScan : Page
    {
        private ProgramSettings programSettings;

        public PageScan(ProgramSettings programSettings)
        {
            InitializeComponent();

            this.programSettings = programSettings;
            this.Loaded += Page_Loaded;
            this.Unloaded += Page_Unloaded;
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (MenuGroupItems.ItemsSource is List<GarbageGroup> garbageGroups)
            {
                Dictionary<Model.Enums.EnumCleanerMenu, bool> settingsGroupForSmartScan = SettingsUtility.GetSettings().GroupForSmartScan;
                foreach (GarbageGroup group in garbageGroups)
                {
                    if (group != null)
                    {
                        // The indexer adds a tag that is missing, so new groups enter the
                        // dictionary here; GetValueOrDefault turns an undetermined null into
                        // false.
                        settingsGroupForSmartScan[group.Tag] = group.IsChecked.GetValueOrDefault();
                    }
                }
            }

            SettingsUtility.SaveSettings();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Получаем настоящие назване групп мусора
            List<GarbageGroup> list = new ConfigCleaner().GetGabageGroups().Where(x => x.Tag != Model.Enums.EnumCleanerMenu.SmartScan).ToList();
            Dictionary<Model.Enums.EnumCleanerMenu, bool> settingsGroupForSmartScan = SettingsUtility.GetSettings().GroupForSmartScan;

            foreach (GarbageGroup group in list)
            {
                // FirstOrDefault yields a default pair for a tag missing from settings, so that
                // group shows unchecked (Value false).
                var search = settingsGroupForSmartScan.FirstOrDefault(x => x.Key == group.Tag);
                group.IsChecked = search.Value;
            }

            MenuGroupItems.ItemsSource = list;
        }
    }
}
