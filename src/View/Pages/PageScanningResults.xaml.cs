/*
 * Shows the outcome of a scan: the total size found, plus actions to view details, clean, or
 * discard the result. It gets the scanned groups and the details page prepared by PageScaning, and
 * it reuses that same details page instance, so its PageIsLoaded flag tells whether the user has
 * already opened it. Cleaning passes the groups to PageClearing. Going back clears them and
 * returns to the start page that matches the scan mode, with the main menu enabled again.
 */
using RalriNia.Controller.Utilities;
using RalriNia.Model;
using RalriNia.Model.Enums;
using RalriNia.View.DialogWindow;
using RalriNia.View.Pages.Garbage;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using static RalriNia.Controller.Services.LocService;

namespace RalriNia.View.Pages
{
    /// <summary>
    /// Логика взаимодействия для PageScanningResults.xaml
    /// </summary>
    public partial class PageScanningResults : Page
    {
        List<GarbageGroup> garbageGroups;
        PageResultDetails pageResultDetails;

        bool IsSmartScan;
        public PageScanningResults(List<GarbageGroup> garbageGroups, PageResultDetails pageResultDetails, bool IsSmartScan)
        {
            this.garbageGroups = garbageGroups;
            this.pageResultDetails = pageResultDetails;
            this.IsSmartScan = IsSmartScan;

            InitializeComponent();

            // Show
            FileUtility fileUtility = new();
            // Sizes of all groups are summed before formatting, so an empty list shows the
            // formatted value of zero.
            tbTotalSize.Text = fileUtility.FormatFileSize(garbageGroups.Sum(x => x.TotalSize));
            // Clear is enabled only if at least one item across all groups counts as checked or
            // null; for example, group counts 0 and 2 sum to 2 and enable it.
            btnClear.IsEnabled = garbageGroups.Sum(x => x.CountIsCheckedOrNullItems) > 0;
            Unloaded += Page_Unloaded;
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            LottieAnimation.StopAnimation();
        }

        #region Buttons
        private async void ShowDetails_Click(object sender, RoutedEventArgs e)
        {
            // Navigates to the existing instance rather than a new one, so its state is kept.
            NavigationService?.Navigate(pageResultDetails);
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            MainWindow _mainWindow = (MainWindow)Window.GetWindow(this);
            WindowQuestionYesRight window = new(GetString("ClearChoosingCategory"))
            {
                Owner = _mainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // The overlay dims the main window only while the modal dialog is open, since
            // ShowDialog blocks until it closes.
            _mainWindow.MainOverlay.Visibility = Visibility.Visible;
            // if details window page is open, we don't need to show window again
            if (!pageResultDetails.PageIsLoaded)
                window.ShowDialog();
            _mainWindow.MainOverlay.Visibility = Visibility.Collapsed;

            // The answer matters only when the dialog was shown; after a visit to the details
            // page, clearing starts directly.
            if (pageResultDetails.PageIsLoaded || window.Answer == EnumAnswerToQuestion.Yes)
            {
                NavigationService?.Navigate(new PageClearing(garbageGroups, IsSmartScan));
            }
        }

        private void btnBackToStart_Click(object sender, RoutedEventArgs e)
        {
            MainWindow _mainWindow = (MainWindow)Window.GetWindow(this);
            WindowQuestionYesLeft window = new(GetString("CancelCurrentResult")) { Owner = _mainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            _mainWindow.MainOverlay.Visibility = Visibility.Visible;
            window.ShowDialog();
            _mainWindow.MainOverlay.Visibility = Visibility.Collapsed;
            if (window.Answer == EnumAnswerToQuestion.Yes)
            {
                GarbageUtility garbageUtility = new();
                garbageUtility.ForceGarbageClear(garbageGroups);

                // Without a navigation host the groups are still cleared, but no page change
                // happens and the menu stays as it is.
                if (NavigationService != null)
                {
                    // The start page type follows the scan mode, so a smart scan returns to
                    // PageStartSmartScan.
                    if (IsSmartScan)
                        NavigationService.Navigate(new PageStartSmartScan(_mainWindow.SelectedGarbageGroup));
                    else
                        NavigationService.Navigate(new PageStart(_mainWindow.SelectedGarbageGroup));

                    // Re-enables the menu that PageStart disabled when the scan began.
                    _mainWindow.MainMenuSetEnableValue(true);
                }
            }
        }
        #endregion
    }
}
