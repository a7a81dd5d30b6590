using RalriNia.Controller.Cleaners;
using RalriNia.Model;
using RalriNia.Model.Enums;
using RalriNia.View.DialogWindow;
using RalriNia.View.Pages;
using RalriNia.View.Pages.Garbage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace RalriNia
{
    /// <summary>
    /// The menu of the groups and the frame the pages navigate in.
    /// </summary>
    public partial class MainWindow : Window
    {
        public GarbageGroup SelectedGarbageGroup { get; set; }

        public MainWindow()
        {
            InitializeComponent();

            var garbageGroups = new ConfigCleaner().GetGabageGroups();
            MainMenu.ItemsSource = garbageGroups;
            // The program starts on the smart scan.
            MainMenu.SelectedItem = garbageGroups.First(x => x.Tag == EnumCleanerMenu.SmartScan);
        }

        public void MainMenuSetEnableValue(bool isEnabled)
        {
            MainMenu.IsEnabled = isEnabled;
        }

        private void MainMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (MainMenu.SelectedItem is GarbageGroup garbageGroup)
            {
                SelectedGarbageGroup = garbageGroup;
                if (garbageGroup.Tag == EnumCleanerMenu.SmartScan)
                    MainFrame.Navigate(new PageStartSmartScan(garbageGroup));
                else
                    MainFrame.Navigate(new PageStart(garbageGroup));
            }
        }

        // The pages do their work when loaded, so only the details page's own Back button may go
        // back in the journal; Backspace, Alt+Left and the mouse's Back button are refused elsewhere.
        private void MainFrame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.NavigationMode == NavigationMode.Back && MainFrame.Content is not PageResultDetails)
                e.Cancel = true;
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            var window = new WindowSettings() { Owner = this };
            MainOverlay.Visibility = Visibility.Visible;
            window.ShowDialog();
            MainOverlay.Visibility = Visibility.Collapsed;
        }
    }
}
