/*
 * Runs one scan of the selected garbage group on a worker thread, shows its progress, and then
 * moves on to the results page. The constructor keeps weak references to three progress text
 * blocks in static fields. This lets scanning code that holds no page instance call the static
 * Update methods, and each call marshals the text to the UI thread. When the page loads, it awaits
 * the scan, which also builds the details page on the UI thread, and passes both to
 * PageScanningResults.
 */
using RalriNia.Controller.Cleaners;
using RalriNia.Controller.Utilities;
using RalriNia.Controller.Utilities.Prefetch;
using RalriNia.Model;
using RalriNia.Model.ComponentModel;
using RalriNia.Model.Enums;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace RalriNia.View.Pages
{
    /// <summary>
    /// Логика взаимодействия для PageScaning.xaml
    /// </summary>
    public partial class PageScaning : Page
    {
        /// <summary>
        /// Set from inside the scan task through the dispatcher, then handed to the results page.
        /// </summary>
        private PageResultDetails page;
        bool IsSmartScan;
        private GarbageGroup selectedGarbageGroup;
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Static, so only the most recently constructed page receives progress text; weak, so a
        /// page that is gone can still be collected, after which updates are skipped.
        /// </summary>
        private static WeakReference<TextBlock> _tbNameCategoryScanningWeakRef;
        private static WeakReference<TextBlock> _tbGroupNameWeakRef;
        private static WeakReference<TextBlock> _tbScanningPathWeakRef;
        public PageScaning(GarbageGroup selectedGarbageGroup)
        {
            InitializeComponent();

            _tbNameCategoryScanningWeakRef = new(tbNameCategoryScanning);
            _tbGroupNameWeakRef = new(tbGroupName);
            _tbScanningPathWeakRef = new(tbScanningPath);

            this.selectedGarbageGroup = selectedGarbageGroup;
            // The smart-scan flag comes from the group tag and is passed on to both the details
            // and results pages.
            IsSmartScan = selectedGarbageGroup.Tag == EnumCleanerMenu.SmartScan;

            Loaded += Page_Loaded;
            Unloaded += Page_Unloaded;
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            LottieAnimation.StopAnimation();
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Awaiting keeps the UI thread free, which the Dispatcher.Invoke inside the scan task
            // needs in order to complete.
            var garbageGroups = await ExecuteGarbageGroupTaskAsync(selectedGarbageGroup);
            NavigationService?.Navigate(new PageScanningResults(garbageGroups, page, IsSmartScan));
        }

        public async Task<List<GarbageGroup>> ExecuteGarbageGroupTaskAsync(GarbageGroup selectedGarbageGroup)
        {
            try
            {
                return await Task.Run(async () =>
                {
                    AsyncHelper.Init(new CancellationTokenSource());
                    GaldeVexRunner galdeVexRunner = new();
                    //##### collection garbages #####
                    var garbageGroups = await galdeVexRunner.RunGroups(selectedGarbageGroup);
                    // The details page is a WPF object, so it is created on the UI thread rather
                    // than on the pool thread; Invoke blocks the task until it exists.
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        page = new(garbageGroups, IsSmartScan);
                    });
                    GarbageUtility garbageUtility = new();
                    garbageUtility.SetItemsToRecommendedValues(garbageGroups, IsSmartScan);
                    return garbageGroups;
                });
            }
            catch (Exception)
            {
                // Any exception from the scan yields an empty list, so Page_Loaded still navigates
                // to the results page.
                return new List<GarbageGroup>();
            }
            finally
            {
                // Runs after success or failure, once the task has finished.
                AsyncHelper.CleanUp();
            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            // Cancels the token source that the scan task registered with AsyncHelper.Init.
            AsyncHelper.CancelToken();
        }

        #region Update Fields
        public static void UpdateCategoryName(string categoryName)
        {
            // Invoke is synchronous, so the calling scan thread waits until the text has been set.
            if (_tbNameCategoryScanningWeakRef.TryGetTarget(out var tbNameCategoryScanning))
            {
                Application.Current.Dispatcher.Invoke(() => tbNameCategoryScanning.Text = categoryName);
            }
        }

        public static void UpdateGroupName(string groupName)
        {
            if (_tbGroupNameWeakRef.TryGetTarget(out var tbGroupName))
            {
                Application.Current.Dispatcher.Invoke(() => tbGroupName.Text = groupName);
            }
        }

        public static void UpdatePathScanning(string pathScanning)
        {
            if (_tbScanningPathWeakRef.TryGetTarget(out var tbScanningPath))
            {
                Application.Current.Dispatcher.Invoke(() => tbScanningPath.Text = pathScanning);
            }
        }
        #endregion
    }
}
