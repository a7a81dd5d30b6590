/*
 * Runs the deletion of the garbage the user checked, shows one row per item being cleared, and
 * then navigates to a finish page. On load it first offers to close running browsers whose
 * cleaning is checked, and unchecks any that are still listed as running. A background task then
 * builds the rows, runs each checked category's clearing function and file deletion while the
 * progress bar advances, and records the freed size. It also prunes the tree down to what was left
 * unchecked and prepares a result-details page. The fields garbageGroups, TotalSize and
 * pageResultDetails are written by that task and read by Page_Loaded after it is awaited.
 */
using RalriNia.Controller.Services;
using RalriNia.Controller.Utilities;
using RalriNia.Model;
using RalriNia.Model.ComponentModel;
using RalriNia.Model.Enums;
using RalriNia.Model.Garbage;
using RalriNia.View.DialogWindow;
using RalriNia.View.Pages.Garbage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using static RalriNia.View.Pages.PageClearing;

namespace RalriNia.View.Pages
{
    public partial class PageClearing : Page
    {
        /// <summary>
        /// Holds the checked selection on entry and is replaced after clearing by the pruned tree
        /// of leftovers, which PageFinish receives.
        /// </summary>
        List<GarbageGroup> garbageGroups;
        /// <summary>
        /// Sum of the checked groups' sizes, taken before the tree is pruned.
        /// </summary>
        private long TotalSize;
        /// <summary>
        /// Assigned on the UI thread at the end of GarbageClearing, then passed on to PageFinish.
        /// </summary>
        private PageResultDetails pageResultDetails;

        /// <summary>
        /// In smart scan, items are always cleared and listed per group; the flag is also passed to
        /// the recommended-values step and the details page.
        /// </summary>
        bool IsSmartScan;

        //constructor
        public PageClearing(List<GarbageGroup> garbageGroups, bool IsSmartScan)
        {
            InitializeComponent();

            this.garbageGroups = garbageGroups;
            this.IsSmartScan = IsSmartScan;
            CustomProgressBar.Value = 0;

            // The work starts on Loaded rather than in the constructor, so Window.GetWindow(this)
            // can find the host window and NavigationService is set.
            Loaded += Page_Loaded;
            Unloaded += Page_Unloaded;
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            LottieAnimation.StopAnimation();
        }

        //methods
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs before clearing so that browsers left open are unchecked before the list of
            // items to delete is built.
            AppClosingWindow();

            await GarbageClearing(garbageGroups);
            // If the page is not hosted by a navigation service, the call is skipped and no
            // navigation happens.
            NavigationService?.Navigate(new PageFinish(garbageGroups, pageResultDetails, TotalSize));
        }

        private void AppClosingWindow()
        {
            try
            {
                // Only the first checked group tagged as Browsers is examined.
                var garbageEnabled = garbageGroups.Where(x => x.Tag == EnumCleanerMenu.Browsers && x.IsCheckedOrNull())
                    .FirstOrDefault();

                if (garbageEnabled != null)
                {
                    var processesWindow = garbageEnabled.GarbageApp.Where(x => x.IsCheckedOrNull());
                    var processesRunning = Process.GetProcesses().Select(x => x.ProcessName);

                    // A checked app counts as running when its ProcessName matches any live
                    // process name, ignoring case.
                    var isRunningApp = processesWindow
                        .Where(x => processesRunning.Any(p => string.Equals(p, x.ProcessName, StringComparison.OrdinalIgnoreCase)))
                        .ToList();

                    if (isRunningApp.Count > 0)
                    {
                        var currWindow = Window.GetWindow(this);

                        var window = new WindowProgramToClose(isRunningApp)
                        {
                            Owner = currWindow,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner
                        };
                        ((MainWindow)currWindow).MainOverlay.Visibility = Visibility.Visible;
                        // ShowDialog blocks until the dialog closes; meanwhile the main window's
                        // overlay is shown, and the cast assumes the host is a MainWindow.
                        window.ShowDialog();
                        ((MainWindow)currWindow).MainOverlay.Visibility = Visibility.Hidden;

                        // Every app still in the list given to the dialog is treated as not
                        // closed, so it and its children are excluded from deletion.
                        if (isRunningApp != null && isRunningApp.Count > 0)
                        {
                            var listNameGarbageApp = isRunningApp.Select(x => x.Name).ToList();

                            var garbageUtility = new GarbageUtility();
                            foreach (var notClosedApp in processesWindow)
                            {
                                if (listNameGarbageApp.Contains(notClosedApp.Name))
                                {
                                    notClosedApp.IsChecked = false;

                                    // Children are updated before the parent so that the parent's
                                    // recomputed state reflects the unchecked app.
                                    garbageUtility.ChangeChildStatus(notClosedApp, false);
                                    garbageUtility.ChangeParentStatus(notClosedApp);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and clearing continues with whatever selection exists
                // at that point.
                LoggerService.LogError(ex, "Error forming the structure of deletion taking into account unclosed browsers");
            }
        }

        private async Task GarbageClearing(List<GarbageGroup> garbageGroups)
        {
            // All work runs on a thread-pool thread; the UI is touched only through
            // Dispatcher.Invoke.
            await Task.Run(async () =>
            {
                var isGroupClearing = true;
                if (IsSmartScan is false)
                {
                    // In the normal scan the first group's apps decide the mode: if none is
                    // visible, whole groups are listed and deleted; otherwise the checked apps of
                    // the checked group are listed individually.
                    isGroupClearing = garbageGroups.ElementAt(0).GarbageApp.All(x => x.IsVisible is false);
                }

                var garbageGroupsChecked = garbageGroups.Where(x => x.IsCheckedOrNull()).ToList();
                var garbageItems = new List<GarbageBase>();

                // Group mode gives one row and one deletion unit per checked group; otherwise each
                // checked app of each checked group is its own unit.
                if (isGroupClearing)
                    garbageItems = garbageGroupsChecked.Cast<GarbageBase>().ToList();
                else
                    garbageItems = garbageGroupsChecked.SelectMany(x => x.GarbageApp).Where(x => x.IsCheckedOrNull()).Cast<GarbageBase>().ToList();

                var resultClearingStruct = new ObservableCollection<ResultClearingStruct>();
                foreach (var garbageItem in garbageItems)
                {
                    resultClearingStruct.Add(new ResultClearingStruct()
                    {
                        TitleName = garbageItem.TitleName,
                        Icon = garbageItem.Icon,
                        Size = garbageItem.TotalSize,
                    });
                }
                // ItemsSource must be set on the UI thread because the task runs off it.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ItemsPanel.ItemsSource = resultClearingStruct;
                });

                var countCheckedItems = garbageItems.Sum(x => x.CountIsCheckedOrNullItems);
                GarbageResult garbageResult = null;

                // With nothing checked no GarbageResult is made, which avoids dividing by zero and
                // skips deletion entirely.
                if (countCheckedItems > 0)
                {
                    // Each checked element's share of the 100-point bar; for example, 40 checked
                    // items give 2.5 points each.
                    var countOnePercent = 100d / countCheckedItems;
                    garbageResult = new GarbageResult(GaldeVexMode.Clearing)
                    {
                        countOnePercent = countOnePercent,
                        progressBar = CustomProgressBar,
                    };
                }

                //deletion
                if (garbageResult != null)
                {
                    foreach (var garbageItem in garbageItems)
                    {
                        if (garbageItem is GarbageGroup garbageGroup)
                        {
                            // The checked apps are copied to a list before they are cleared one
                            // after another.
                            foreach (var garbageApp in garbageGroup.GarbageApp.Where(x => x.IsCheckedOrNull()).ToList())
                            {
                                await ClearApp(garbageApp, garbageResult);
                            }
                        }
                        else if (garbageItem is GarbageApp garbageApp)
                        {
                            await ClearApp(garbageApp, garbageResult);
                        }

                        // The row is found by title, so with duplicate titles only the first match
                        // is marked; IsDeleted notifies its binding.
                        var result = resultClearingStruct.FirstOrDefault(x => x.TitleName.Equals(garbageItem.TitleName));
                        if (result != null)
                            result.IsDeleted = true;
                    }
                }

                TotalSize = garbageGroupsChecked.Sum(x => x.TotalSize);
                // Both the local and the field now refer to the pruned leftovers, which later
                // steps and PageFinish use.
                garbageGroups = this.garbageGroups = GetUnCheckedItems(garbageGroups);

                var garbageUtility = new GarbageUtility();
                foreach (var garbageGroup in garbageGroups)
                {
                    // Leftovers are checked again, with their children, before recommended values
                    // are applied to them.
                    garbageGroup.IsChecked = true;
                    garbageUtility.ChangeChildStatus(garbageGroup, true);
                }

                new GarbageUtility().SetItemsToRecommendedValues(garbageGroups, IsSmartScan);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The details page is a WPF object, so it is built on the UI thread.
                    pageResultDetails = new PageResultDetails(garbageGroups, IsSmartScan);
                });
            });
        }

        private async Task ClearApp(GarbageApp garbageApp, GarbageResult garbageResult)
        {
            // Each checked category first runs its own clearing function with the shared result,
            // then any checked files still in its directory are deleted through FileUtility.
            var categories = garbageApp.GarbageCategories.Where(x => x.IsCheckedOrNull()).ToList();
            foreach (var category in categories)
            {
                // A category without a directory gets an empty list, so its clearing function
                // never sees stale items from an earlier category.
                garbageResult.garbageItems = category.GarbageDirectory?.Items ?? new List<GarbageFile>();
                await category.funcClearing(garbageResult);

                if (category.GarbageDirectory?.CountIsCheckedOrNullItems > 0)
                    new FileUtility().ClearIsCheckedItems(garbageResult.garbageItems, garbageResult, new GarbageDirectoryService(garbageResult));
            }
        }

        /// <summary>
        /// Mutates the tree in place and returns only groups that still hold something unchecked or
        /// partly checked. Visible apps are filtered at category level, keeping categories that
        /// have children. Hidden apps are filtered down to individual files. Empty apps and then
        /// empty groups are dropped.
        /// </summary>
        private List<GarbageGroup> GetUnCheckedItems(List<GarbageGroup> garbageGroups)
        {
            foreach (var garbageGroup in garbageGroups)
            {
                foreach (var garbageApp in garbageGroup.GarbageApp)
                {
                    if (garbageApp.IsVisible)
                    {
                        garbageApp.GarbageCategories = garbageApp.GarbageCategories
                            .Where(x => x.IsUnCheckedOrNull() && x.GetChild.Count > 0)
                            .ToList();
                    }
                    else
                    {
                        var list = new List<GarbageCategory>();
                        foreach (var item in garbageApp.GarbageCategories)
                        {
                            // For a hidden app the category's directory is pruned recursively, and
                            // the category survives only if some file remains.
                            item.GarbageDirectory.Items = GetUnCheckedGarbageFiles(item.GarbageDirectory.Items);
                            if (item.GarbageDirectory.Items.Count > 0)
                            {
                                list.Add(item);
                            }
                        }

                        garbageApp.GarbageCategories = list;
                    }
                }

                garbageGroup.GarbageApp = garbageGroup.GarbageApp.Where(x => x.GarbageCategories.Count > 0).ToList();
            }

            return garbageGroups.Where(x => x.GarbageApp.Count > 0).ToList();
        }

        private List<GarbageFile> GetUnCheckedGarbageFiles(List<GarbageFile> garbageItems)
        {
            // Keeps unchecked or partly checked entries and recurses into subdirectories, so
            // nested fully checked files are also removed.
            garbageItems = garbageItems.Where(x => x.IsUnCheckedOrNull()).ToList();
            foreach (var garbageItem in garbageItems)
            {
                if (garbageItem is GarbageDirectory garbageDirectory)
                {
                    garbageDirectory.Items = GetUnCheckedGarbageFiles(garbageDirectory.Items);
                }
            }

            return garbageItems;
        }

        // classes
        public class ResultClearingStruct : INotifyPropertyChanged
        {
            private bool _isDeleted;

            public string TitleName { get; set; }
            public MenuIcon Icon { get; set; }
            public long Size { get; set; }
            /// <summary>
            /// Raises PropertyChanged only on an actual change, which lets the bound row show the
            /// deleted state once it is marked.
            /// </summary>
            public bool IsDeleted
            {
                get { return _isDeleted; }
                set
                {
                    if (_isDeleted != value)
                    {
                        _isDeleted = value;
                        OnPropertyChanged(nameof(IsDeleted));
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
