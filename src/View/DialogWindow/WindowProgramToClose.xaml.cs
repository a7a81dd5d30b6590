/*
 * Lists the apps handed in by the caller and lets the user kill one app's process, kill all of
 * them, or skip. Each kill removes the entry from that same list object, so the caller sees the
 * removals too. The list is then rebound, and the window closes once it is empty.
 */
using RalriNia.Controller.Cleaners.Windows;
using RalriNia.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RalriNia.View.DialogWindow
{
    /// <summary>
    /// Логика взаимодействия для WindowProgramToClose.xaml
    /// </summary>
    public partial class WindowProgramToClose : Window
    {
        private WindowsUtility windowsUtility;
        private List<GarbageApp> garbageApps;

        public WindowProgramToClose(List<GarbageApp> garbageApps)
        {
            InitializeComponent();
            windowsUtility = new WindowsUtility();
            this.garbageApps = garbageApps;
            UpdateData();
        }

        private void UpdateData()
        {
            this.CloseProgramItems.ItemsSource = this.garbageApps;
            // List<T> raises no change notifications, so the view is refreshed by hand after each
            // removal.
            CloseProgramItems.Items.Refresh();
            if (this.garbageApps.Count == 0) this.Close();
        }

        private void btnSkipAll_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnCloseAll_Click(object sender, RoutedEventArgs e)
        {
            // Walks backwards because CloseApp removes from garbageApps: with 3 entries it handles
            // index 2, then 1, then 0, so no index shifts under the loop.
            for (int i = garbageApps.Count - 1; i >= 0; i--)
            {
                this.CloseApp(garbageApps.ElementAt(i));
            }
        }

        private void btnCloseCurrentApp(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                if (button.DataContext is GarbageApp garbageApp)
                {
                    this.CloseApp(garbageApp);
                }
            }
        }

        private bool CloseApp(GarbageApp garbageApp)
        {
            bool success = this.windowsUtility.KillProcess(garbageApp.ProcessName);
            // The entry leaves the list whether or not KillProcess reported success.
            this.garbageApps.Remove(garbageApp);
            UpdateData();
            return success;
        }
    }
}
