/*
 * Provides an Explorer cleaner that offers four categories: MRU lists, recent documents, Run menu
 * history and search history. GetCategories binds each category to one of the Clear methods
 * through its funcClearing delegate. Each Clear method creates a fresh GarbageDirectoryService
 * from the GarbageResult it is given and passes it to every registry or file deletion call. The
 * Clear methods handle errors the same way: a cancellation returns the entries collected so far,
 * and any other exception is logged and yields null. Whether to scan or to delete is read from the
 * GarbageResult flags, not from state kept on the cleaner.
 */
using RalriNia.Controller.Cleaners.Windows;
using RalriNia.Controller.Services;
using RalriNia.Controller.Utilities;
using RalriNia.Model;
using RalriNia.Model.Annotation;
using RalriNia.Model.ComponentModel;
using RalriNia.Model.Enums;
using RalriNia.Model.Garbage;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalriNia.Controller.Cleaners.ServiceGarbage
{
    /// <summary>
    /// Holds no per-run state: apart from the two utility instances, everything a Clear call
    /// touches comes from its GarbageResult argument.
    /// </summary>
    [Cleaner]
    public class WinExplorer : Base.BaseCleaner
    {
        /// <summary>
        /// Supplies registry deletion through its winRegistry member and the shell notification
        /// used by ClearMRU.
        /// </summary>
        private readonly WindowsUtility windowsUtility;
        /// <summary>
        /// Used only by ClearRecentDocuments, to match shortcut and jump list files under the user
        /// folders.
        /// </summary>
        private readonly FileUtility fileUtility;

        public WinExplorer()
        {
            windowsUtility = new WindowsUtility();
            fileUtility = new FileUtility();
        }

        public override string AppPath => "";
        /// <summary>
        /// Read through LocService each time the property is evaluated, so the name follows the
        /// current localization.
        /// </summary>
        public override string AppName => LocService.GetString("WindowsExplorer");
        public override string ProcessName => "";

        public override MenuIcon Icon => new MenuIcon() { Name = "ChromeIcon" };

        public override bool IsVisible => true;

        /// <summary>
        /// The garbageResult argument is not used here; each delegate gets its own result when the
        /// category is run. The list order matches the index comments, so code that reaches
        /// categories by position depends on it.
        /// </summary>
        public override List<GarbageCategory> GetCategories(GarbageResult garbageResult)
        {
            return new List<GarbageCategory>()
            {
                //categories[0]
                new GarbageCategory()
                {
                    Name = "mru",
                    TitleName = LocService.GetString("MRU"),
                    funcClearing = (result) => ClearMRU(result)
                },
                //categories[1]
                new GarbageCategory()
                {
                    Name = "recentDocs",
                    TitleName = LocService.GetString("RecentDocs"),
                    funcClearing = (async result => await ClearRecentDocuments(result))
                },
                //categories[2]
                new GarbageCategory()
                {
                    Name = "menuRun",
                    TitleName = LocService.GetString("WinMenuRun"),
                    funcClearing = (async result => await ClearMenuRun(result))
                },
                //categories[3]
                new GarbageCategory()
                {
                    Name = "searchHistory",
                    TitleName = LocService.GetString("SearchHistory"),
                    funcClearing = (async result => await ClearSearchHistory(result))
                },
            };
        }

        #region Methods clearing

        /// <summary>
        /// Clears the Most Recently Used (MRU) records from the Windows Registry.
        /// </summary>
        /// <param name="garbageResult">The garbage result containing information about the cleaning mode.</param>
        /// <returns>A <see cref="GarbageDirectoryService"/> object indicating the result of the operation.</returns>
        public async Task<GarbageDirectoryService> ClearMRU(GarbageResult garbageResult)
        {
            // A new collector per call keeps each category's entries apart, so one method's
            // results never mix with another's.
            GarbageDirectoryService garbageDirectory = new GarbageDirectoryService(garbageResult);

            try
            {
                // Clear UserAssist counts (tracks applications and files accessed)
                windowsUtility.winRegistry.WinRegistryDelete(Registry.CurrentUser, garbageDirectory,
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\{5E6AB780-7743-11CF-A12B-00AA004AE837}\Count");
                windowsUtility.winRegistry.WinRegistryDelete(Registry.CurrentUser, garbageDirectory,
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\{75048700-EF1F-11D0-9888-006097DEACF9}\Count");
                windowsUtility.winRegistry.WinRegistryDelete(Registry.CurrentUser, garbageDirectory,
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\{CEBFF5CD-ACE2-4F4F-9178-9926F41749EA}\Count");
                windowsUtility.winRegistry.WinRegistryDelete(Registry.CurrentUser, garbageDirectory,
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\{F4E57C4B-2036-45F0-A9AB-443BCFE33D9F}\Count");

                // Runs only in clearing mode, after the four UserAssist Count keys and before the
                // ComDlg32 keys; in analysis mode no shell notification is sent.
                if (garbageResult.IsClearingMode)
                    windowsUtility.ShellChangeNotify();

                // Clear MRU records for various shell paths
                windowsUtility.winRegistry.WinRegistryDelete(Registry.CurrentUser, garbageDirectory,
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\LastVisitedMRU");
                windowsUtility.winRegistry.WinRegistryDelete(Registry.CurrentUser, garbageDirectory,
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\LastVisitedPidlMRU");

                // The Open/Save dialog history is kept under two keys, the string form and the
                // Pidl form, and both are removed, as with LastVisited above.
                windowsUtility.winRegistry.WinRegistryDelete(Registry.CurrentUser, garbageDirectory,
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\OpenSaveMRU");
                windowsUtility.winRegistry.WinRegistryDelete(Registry.CurrentUser, garbageDirectory,
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\OpenSavePidlMRU");

                // These last four keys hold Explorer's find-spec, computer search, network drive
                // mapping and printer port lists. Each is a separate key under CurrentUser, so the
                // method affects only the current user.
                windowsUtility.winRegistry.WinRegistryDelete(Registry.CurrentUser, garbageDirectory,
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\Doc Find Spec MRU");

                windowsUtility.winRegistry.WinRegistryDelete(Registry.CurrentUser, garbageDirectory,
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\FindComputerMRU");

                windowsUtility.winRegistry.WinRegistryDelete(Registry.CurrentUser, garbageDirectory,
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\Map Network Drive MRU");

                windowsUtility.winRegistry.WinRegistryDelete(Registry.CurrentUser, garbageDirectory,
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\PrnPortsMRU");

                // Reached only if no deletion threw. The same object that gathered every entry
                // above is returned.
                return garbageDirectory;
            }
            catch (OperationCanceledException ex) // Capture operation cancellation
            {
                // Cancellation is treated as a partial result rather than a failure, so the caller
                // still gets the entries recorded before the stop.
                return garbageDirectory; // Return current results
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing MRU");
                // Null means the operation failed, as opposed to finding nothing, so callers must
                // check for it before reading results.
                return null;
            }
        }

        /// <summary>
        /// Clears the Recent Documents records from the Windows Registry or file system.
        /// </summary>
        /// <param name="garbageResult">The garbage result containing information about the cleaning mode.</param>
        /// <returns>A <see cref="GarbageDirectoryService"/> object indicating the result of the operation.</returns>
        public async Task<GarbageDirectoryService> ClearRecentDocuments(GarbageResult garbageResult)
        {
            GarbageDirectoryService garbageDirectory = new GarbageDirectoryService(garbageResult);

            try
            {
                // The file patterns below are processed only when IsAnalizeMode is true, while the
                // RecentDocs registry key after this block is processed in every mode.
                if (garbageResult.IsAnalizeMode)
                {
                    // Covers two Recent folders, one under the user profile and one under AppData.
                    // Glob mode matches the .lnk shortcuts directly inside each folder.
                    fileUtility.DeleteByPath(UserProfile, @"Recent\*.lnk", DeleteMode.glob, garbageDirectory);

                    fileUtility.DeleteByPath(AppData, @"Microsoft\Windows\Recent\*.lnk", DeleteMode.glob, garbageDirectory);

                    // Jump list data lives in AutomaticDestinations and CustomDestinations. The
                    // custom pattern has no dot before customDestinations-ms, so it matches any
                    // file name that ends with that text.
                    fileUtility.DeleteByPath(AppData, @"Microsoft\Windows\Recent\AutomaticDestinations\*.automaticDestinations-ms",
                        DeleteMode.glob, garbageDirectory);

                    fileUtility.DeleteByPath(AppData, @"Microsoft\Windows\Recent\CustomDestinations\*customDestinations-ms",
                        DeleteMode.glob, garbageDirectory);
                }

                // Removing the RecentDocs key clears the registry side of the history, separately
                // from the shortcut files handled above.
                windowsUtility.winRegistry.WinRegistryDelete(Registry.CurrentUser, garbageDirectory,
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\RecentDocs");

                return garbageDirectory;
            }
            catch (OperationCanceledException ex) // Capture operation cancellation
            {
                return garbageDirectory; // Return current results
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing MRU");
                return null;
            }
        }

        /// <summary>
        /// Clears the Run menu history records from the Windows Registry.
        /// </summary>
        /// <param name="garbageResult">The garbage result containing information about the cleaning mode.</param>
        /// <returns>A <see cref="GarbageDirectoryService"/> object indicating the result of the operation.</returns>
        public async Task<GarbageDirectoryService> ClearMenuRun(GarbageResult garbageResult)
        {
            GarbageDirectoryService garbageDirectory = new GarbageDirectoryService(garbageResult);

            // Only the RunMRU key is touched, so the result reflects just that key, with no file
            // step.
            try
            {
                // Clear the Run menu history
                windowsUtility.winRegistry.WinRegistryDelete(Registry.CurrentUser, garbageDirectory,
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\RunMRU");

                return garbageDirectory;
            }
            catch (OperationCanceledException ex) // Capture operation cancellation
            {
                return garbageDirectory; // Return current results
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing Run menu");
                return null;
            }
        }

        /// <summary>
        /// Clears the search history records from the Windows Registry.
        /// </summary>
        /// <param name="garbageResult">The garbage result containing information about the cleaning mode.</param>
        /// <returns>A <see cref="GarbageDirectoryService"/> object indicating the result of the operation.</returns>
        public async Task<GarbageDirectoryService> ClearSearchHistory(GarbageResult garbageResult)
        {
            GarbageDirectoryService garbageDirectory = new GarbageDirectoryService(garbageResult);

            // Two keys are removed, ACMru and WordWheelQuery. Both are under CurrentUser, so only
            // the current user's search history is affected.
            try
            {
                // Clear search assistant history
                windowsUtility.winRegistry.WinRegistryDelete(Registry.CurrentUser, garbageDirectory,
                    @"Software\Microsoft\Search Assistant\ACMru");

                // Clear the WordWheelQuery (Explorer search history)
                windowsUtility.winRegistry.WinRegistryDelete(Registry.CurrentUser, garbageDirectory,
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\WordWheelQuery");

                return garbageDirectory;
            }
            catch (OperationCanceledException ex) // Capture operation cancellation
            {
                return garbageDirectory; // Return current results
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing search history in explorer");
                // A logged failure here returns null, even if the first key was already processed
                // before the error.
                return null;
            }
        }
        #endregion
    }
}
