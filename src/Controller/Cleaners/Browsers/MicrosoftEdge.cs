/*
 * Registers a Microsoft Edge cleaner on top of the Chromium base class, with three categories
 * (cache, history and cookies), each wired to one Clear method through its funcClearing delegate.
 * The constructor resolves the User Data folder and captures the profile list once, and each Clear
 * method walks that list. For every profile a method passes a relative name and a DeleteMode to
 * FileUtility.DeleteByPath, along with a GarbageDirectoryService built per call from the incoming
 * GarbageResult. The result's IsAnalizeMode and IsClearingMode flags decide which calls run. Each
 * method returns the service it filled, or null after logging an unexpected exception.
 */
using RalriNia.Controller.Services;
using RalriNia.Controller.Utilities;
using RalriNia.Model;
using RalriNia.Model.Annotation;
using RalriNia.Model.ComponentModel;
using RalriNia.Model.Enums;
using RalriNia.Model.Garbage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalriNia.Controller.Cleaners.Browsers
{
    /// <summary>
    /// Creates a MicrosoftEdge Cleaner
    /// </summary>
    [Cleaner]
    public class MicrosoftEdge : Chromium
    {
        // Path
        private readonly string mainPath;
        private readonly string profileDefault;
        /// <summary>
        /// The initializer's empty list is replaced in the constructor by the result of
        /// GetProfiles. Every Clear method therefore iterates the profiles found when this instance
        /// was built, and profile folders created later are only seen by a new instance.
        /// </summary>
        private readonly List<string> lstProfiles = new List<string>();

        // Utilities
        private readonly FileUtility fileUtility;

        /// <summary>
        /// Creates a MicrosoftEdge Cleaner
        /// </summary>
        public MicrosoftEdge()
        {
            fileUtility = new FileUtility();
            // string.Join puts one backslash between the parts, so if LocalApplicationData were L
            // the result is L\Microsoft\Edge\User Data. AppPath returns this value, and the
            // profile scan and the root-level patterns in ClearCache and ClearHistory use it as
            // their base.
            mainPath = string.Join("\\", LocalApplicationData, @"Microsoft\Edge\User Data");
            profileDefault = string.Join("\\", LocalApplicationData, @"Microsoft\Edge\User Data\Default");
            // This assignment must come after mainPath is set, because GetProfiles receives
            // mainPath as the folder to scan.
            lstProfiles = GetProfiles(mainPath);
        }

        /// <summary>
        /// Gets the App Path
        /// </summary>
        public override string AppPath { get => mainPath; }
        /// <summary>
        /// Gets the App Name
        /// </summary>
        public override string AppName { get => "Microsoft Edge"; }
        /// <summary>
        /// Gets the Process Name
        /// </summary>
        public override string ProcessName { get => "msedge"; }
        /// <summary>
        /// A new MenuIcon is built on every read, so each caller gets its own instance and changing
        /// one does not affect later reads.
        /// </summary>
        public override MenuIcon Icon { get => new MenuIcon() { Name = "EdgeIcon", Width = 30, Height = 30 }; }
        public override bool IsVisible { get => true; }

        /// <summary>
        /// Returns a fresh list on each call. The Name values cache, history and cookies pair with
        /// ClearCache, ClearHistory and ClearCookies through the funcClearing lambdas, which
        /// forward whatever GarbageResult the caller supplies when it invokes them.
        /// </summary>
        public override List<GarbageCategory> GetCategories(GarbageResult garbageResult)
        {
            return new List<GarbageCategory>
            {
                new GarbageCategory()
                {
                    Name = "cache",
                    TitleName = LocService.GetString("CacheFiles"),
                    Description = LocService.GetString("BrowserEdgeScaning"),
                    Icon = new MenuIcon()
                    {
                        Name = "GarbageBrowserCache",
                        Height = 30,
                        Width = 30  
                    },
                    funcClearing = (result) => ClearCache(result)
                },
                new GarbageCategory()
                {
                    Name = "history",
                    TitleName = LocService.GetString("BrowserHistory"),
                    Description = LocService.GetString("BrowserEdgeScaning"),
                    Icon = new MenuIcon()
                    {
                        Name = "GarbageBrowserHistory",
                        Height = 30,
                        Width = 30
                    },
                    funcClearing = (result) => ClearHistory(result)
                },
                new GarbageCategory()
                {
                    Name = "cookies",
                    TitleName = LocService.GetString("CookieFiles"),
                    Description = LocService.GetString("BrowserEdgeScaning"),
                    Icon = new MenuIcon()
                    {
                        Name = "GarbageBrowserCookie",
                        Height = 30,
                        Width = 30                        
                    },
                    funcClearing = (result) => ClearCookies(result)
                }
            };
        }

        /// <summary>
        /// Cleans MicrosoftEdge cache files
        /// </summary>
        /// <param name="garbageResult"></param>
        public async Task<GarbageDirectoryService> ClearCache(GarbageResult garbageResult)
        {
            // The service is created before the try so that the cancellation handler can return it
            // with whatever entries were recorded before the cancel.
            GarbageDirectoryService directoryService = new GarbageDirectoryService(garbageResult);
            try
            {
                // Every DeleteByPath call here is gated on IsAnalizeMode; when the flag is false
                // the method returns the empty service without passing any path to FileUtility.
                if (garbageResult.IsAnalizeMode)
                {
                    foreach (var profile in lstProfiles)
                    {
                        // Relative names are resolved against the current profile folder. The mode
                        // differs per entry: deleteFile for single files like this one, and
                        // clearDirectory or clearFilesInDir for folders.
                        fileUtility.DeleteByPath(profile, @"Network Persistent State", DeleteMode.deleteFile, directoryService);
                        fileUtility.DeleteByPath(profile, @"File System", DeleteMode.clearDirectory, directoryService);
                        fileUtility.DeleteByPath(profile, @"Service Worker", DeleteMode.clearDirectory, directoryService);
                        // The two single-star segments let one pattern reach GPUCache folders
                        // under any pair of subfolders in Storage\ext whose second name ends in
                        // def, for example Storage\ext\abc\xdef\GPUCache.
                        fileUtility.DeleteByPath(profile, @"Storage\ext\*\*def\GPUCache", DeleteMode.clearDirectory, directoryService);
                        fileUtility.DeleteByPath(profile, @"GPUCache", DeleteMode.clearFilesInDir, directoryService);
                        fileUtility.DeleteByPath(profile, @"Application Cache", DeleteMode.clearDirectory, directoryService);
                        fileUtility.DeleteByPath(profile, @"Cache", DeleteMode.clearDirectory, directoryService);
                        fileUtility.DeleteByPath(profile, @"Code Cache", DeleteMode.clearFilesInDir, directoryService);
                        fileUtility.DeleteByPath(profile, @"Media Cache", DeleteMode.clearFilesInDir, directoryService);
                    }
                    // These two calls run once against the User Data root rather than per profile.
                    // In glob mode, B*.tmp matches names that begin with B and end in .tmp, such
                    // as Babc.tmp.
                    fileUtility.DeleteByPath(mainPath, @"B*.tmp", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(mainPath, @"ShaderCache", DeleteMode.clearDirectory, directoryService);
                }
                return directoryService;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is not treated as an error; the partly filled service is returned
                // so that entries gathered before the cancel are kept.
                return directoryService;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing cache in Microsoft Edge browser");
                // Any other exception is logged and turned into a null result, so code invoking
                // the funcClearing delegate must handle null.
                return null;
            }

        }

        /// <summary>
        /// Cleans MicrosoftEdge cookies
        /// </summary>
        public async Task<GarbageDirectoryService> ClearCookies(GarbageResult garbageResult)
        {
            // Same shape as ClearCache: a per-call service, work only in analyze mode, the partial
            // service on cancellation and null on any other exception.
            GarbageDirectoryService directoryService = new GarbageDirectoryService(garbageResult);
            try
            {
                if (garbageResult.IsAnalizeMode)
                {
                    foreach (var profile in lstProfiles)
                    {
                        fileUtility.DeleteByPath(profile, @"Cookies", DeleteMode.deleteFile, directoryService);
                        fileUtility.DeleteByPath(profile, @"Cookies-journal", DeleteMode.deleteFile, directoryService);
                        fileUtility.DeleteByPath(profile, @"Extension Cookies", DeleteMode.deleteFile, directoryService);
                        fileUtility.DeleteByPath(profile, @"Extension Cookies-journal", DeleteMode.deleteFile, directoryService);
                        // Cookies files are listed both at the profile root and under the Network
                        // subfolder, so a profile is covered whichever of the two locations holds
                        // them.
                        fileUtility.DeleteByPath(profile, @"Network\Cookies", DeleteMode.deleteFile, directoryService);
                        fileUtility.DeleteByPath(profile, @"Network\Cookies-journal", DeleteMode.deleteFile, directoryService);
                        fileUtility.DeleteByPath(profile, @"IndexedDB", DeleteMode.clearDirectory, directoryService);
                        fileUtility.DeleteByPath(profile, @"Pepper Data\Shockwave Flash\WritableRoot", DeleteMode.clearDirectory, directoryService);
                    }
                }
                return directoryService;
            }
            catch (OperationCanceledException)
            {
                // Returns entries recorded before cancellation rather than discarding them.
                return directoryService;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error Clearing Cookies in Microsoft Edge Browser");
                return null;
            }
        }

        /// <summary>
        /// Cleans MicrosoftEdge history
        /// </summary>
        public async Task<GarbageDirectoryService> ClearHistory(GarbageResult garbageResult)
        {
            GarbageDirectoryService directoryService = new GarbageDirectoryService(garbageResult);
            try
            {
                // Here the profile loop is outer and both mode checks sit inside it. With both
                // flags set, one profile's databases and auxiliary files are all handled before
                // the next profile starts.
                foreach (var profile in lstProfiles)
                {
                    // In clearing mode the History and Favicons databases go to the Chromium
                    // helpers instead of DeleteByPath, and those helpers are not given
                    // directoryService.
                    if (garbageResult.IsClearingMode)
                    {
                        // History
                        ClearChromeHistory(profile, @"History");
                        // HistoryFaviconsFiles                        
                        ClearChromeFavicons(profile, @"Favicons");
                    }
                    if (garbageResult.IsAnalizeMode)
                    {
                        // Web browsing
                        // History
                        fileUtility.DeleteByPath(profile, @"Archived History", DeleteMode.deleteFile, directoryService);
                        fileUtility.DeleteByPath(profile, @"Archived History-journal", DeleteMode.deleteFile, directoryService);
                        // PastDownloadFile
                        fileUtility.DeleteByPath(profile, @"DownloadMetadata", DeleteMode.deleteFile, directoryService);
                        // HistoryFile
                        fileUtility.DeleteByPath(profile, @"History-journal", DeleteMode.deleteFile, directoryService);
                        // In glob mode each ? stands for exactly one character, so this matches
                        // History Index followed by four characters, a hyphen and two more. The
                        // journal variant needs its own pattern because this one does not end in a
                        // wildcard.
                        fileUtility.DeleteByPath(profile, @"History Index ????-??", DeleteMode.glob, directoryService);
                        fileUtility.DeleteByPath(profile, @"History Index ????-??-journal", DeleteMode.glob, directoryService);
                        // HistoryFaviconsFiles
                        fileUtility.DeleteByPath(profile, @"History Provider Cache", DeleteMode.deleteFile, directoryService);
                        // HistoryPredictorFile
                        fileUtility.DeleteByPath(profile, @"Network Action Predictor", DeleteMode.deleteFile, directoryService);
                        fileUtility.DeleteByPath(profile, @"Network Action Predictor-journal", DeleteMode.deleteFile, directoryService);
                        // generalSecurityData
                        fileUtility.DeleteByPath(profile, @"Origin Bound Certs-journal", DeleteMode.deleteFile, directoryService);
                        // HistoryTopSitesFiles
                        fileUtility.DeleteByPath(profile, @"Shortcuts", DeleteMode.deleteFile, directoryService);
                        fileUtility.DeleteByPath(profile, @"Shortcuts-journal", DeleteMode.deleteFile, directoryService);
                        fileUtility.DeleteByPath(profile, @"Thumbnails", DeleteMode.deleteFile, directoryService);
                        // Thumbnails is passed twice, first with deleteFile and then with
                        // clearFilesInDir, so both modes are applied to the same name.
                        fileUtility.DeleteByPath(profile, @"Thumbnails", DeleteMode.clearFilesInDir, directoryService);
                        fileUtility.DeleteByPath(profile, @"Thumbnails-journal", DeleteMode.deleteFile, directoryService);
                        fileUtility.DeleteByPath(profile, @"Top Sites", DeleteMode.deleteFile, directoryService);
                        fileUtility.DeleteByPath(profile, @"Top Sites-journal", DeleteMode.deleteFile, directoryService);
                        // HistoryVLinkProviderFile
                        fileUtility.DeleteByPath(profile, @"Visited Links", DeleteMode.deleteFile, directoryService);
                        // HistoryWebStorageFiles
                        fileUtility.DeleteByPath(profile, @"QuotaManager", DeleteMode.deleteFile, directoryService);
                        fileUtility.DeleteByPath(profile, @"QuotaManager-journal", DeleteMode.deleteFile, directoryService);
                        // The Session Storage and JumpList folders use clearFilesInDir, while
                        // neighbouring single files use deleteFile.
                        fileUtility.DeleteByPath(profile, @"Session Storage", DeleteMode.clearFilesInDir, directoryService);
                        fileUtility.DeleteByPath(profile, @"JumpListIconsMostVisited", DeleteMode.clearFilesInDir, directoryService);
                        fileUtility.DeleteByPath(profile, @"JumpListIconsOld", DeleteMode.clearFilesInDir, directoryService);
                        fileUtility.DeleteByPath(profile, @"JumpListIconsRecentClosed", DeleteMode.clearFilesInDir, directoryService);
                        fileUtility.DeleteByPath(profile, @"JumpListIcons", DeleteMode.clearFilesInDir, directoryService);
                    }
                }
                // This check sits outside the profile loop, so these User Data root files are
                // handled once per call rather than once per profile.
                if (garbageResult.IsAnalizeMode)
                {
                    // HistoryFiles
                    fileUtility.DeleteByPath(mainPath, @"chrome_shutdown_ms.txt", DeleteMode.deleteFile, directoryService);
                    fileUtility.DeleteByPath(mainPath, @"Safe Browsing Cookies-journal", DeleteMode.deleteFile, directoryService);
                }
                return directoryService;
            }
            catch (OperationCanceledException)
            {
                return directoryService;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing search and download history files in Microsoft Edge browser");
                // A null result means failure, unlike the possibly partial service returned on
                // cancellation.
                return null;
            }
        }
    }
}
