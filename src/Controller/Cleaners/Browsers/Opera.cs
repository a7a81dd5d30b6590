/*
 * Registers an Opera cleaner on top of the Chromium base class, exposing cache, history and
 * cookies categories whose funcClearing delegates call the three Clear methods. It does not
 * enumerate profiles. Most patterns are rooted at the Opera Software folder under AppData and
 * reach each installation through an Opera* wildcard segment, and the remaining entries start from
 * AppData\Opera or LocalApplicationData. Each Clear method builds a GarbageDirectoryService from
 * the incoming GarbageResult, runs FileUtility and Chromium helper calls chosen by IsAnalizeMode
 * and IsClearingMode, and returns that service, or null after logging an unexpected exception.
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
    /// Creates a Opera Cleaner
    /// </summary>
    [Cleaner]
    public class Opera : Chromium
    {
        // Path
        private readonly string mainPath;
        /// <summary>
        /// Holds the same path as mainPath. The Clear methods use this field as the base for their
        /// Opera* patterns, while AppPath exposes mainPath.
        /// </summary>
        private readonly string profileDefault;

        // Utilities
        private readonly FileUtility fileUtility;

        /// <summary>
        /// Creates a Opera Cleaner
        /// </summary>
        public Opera()
        {
            fileUtility = new FileUtility();
            // With AppData equal to A, string.Join yields A\Opera Software. The next line assigns
            // the identical string to profileDefault.
            mainPath = string.Join("\\", AppData, @"Opera Software");
            profileDefault = string.Join("\\", AppData, @"Opera Software");
        }

        /// <summary>
        /// Gets the App Path
        /// </summary>
        public override string AppPath { get => mainPath; }
        /// <summary>
        /// Gets the App Name
        /// </summary>
        public override string AppName { get => "Opera"; }
        /// <summary>
        /// Gets the Process Name
        /// </summary>
        public override string ProcessName { get => "opera"; }
        /// <summary>
        /// A new MenuIcon is created on every read, so callers never share an instance.
        /// </summary>
        public override MenuIcon Icon { get => new MenuIcon() { Name = "OperaIcon", Width = 30, Height = 30 }; }
        public override bool IsVisible { get => true; }

        /// <summary>
        /// Returns a fresh three-entry list each time. The Name keys cache, history and cookies map
        /// to ClearCache, ClearHistory and ClearCookies through lambdas that forward the
        /// GarbageResult given at invocation.
        /// </summary>
        public override List<GarbageCategory> GetCategories(GarbageResult garbageResult)
        {
            return new List<GarbageCategory>
            {
                new GarbageCategory()
                {
                    Name = "cache",
                    TitleName = LocService.GetString("CacheFiles"),
                    Description = LocService.GetString("BrowserOperaScaning"),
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
                    Description = LocService.GetString("BrowserOperaScaning"),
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
                    Description = LocService.GetString("BrowserOperaScaning"),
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
        /// Cleans Opera cache files
        /// </summary>
        /// <param name="garbageResult"></param>
        public async Task<GarbageDirectoryService> ClearCache(GarbageResult garbageResult)
        {
            // The service is created before the try so that the cancellation handler can return
            // the entries collected so far.
            GarbageDirectoryService directoryService = new GarbageDirectoryService(garbageResult);
            try
            {

                // ### Opera ###
                if (garbageResult.IsAnalizeMode)
                {
                    // DiskCache
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Affiliation Database-journal", DeleteMode.glob, directoryService);
                    // The leading Opera* segment lets one glob call reach the Default folder of
                    // every installation under Opera Software whose folder name starts with Opera,
                    // for example both Opera A\Default and Opera B\Default. This is why even these
                    // fixed file names use glob mode rather than deleteFile.
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\DIPS-journal", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\History-journal", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Login Data-journal", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\MediaDeviceSalts-journal", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Network Action Predictor-journal", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Shortcuts-journal", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Web Data-journal", DeleteMode.glob, directoryService);
                    // Thumbnails
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Jump List Icons", DeleteMode.clearDirectory, directoryService);
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Jump List IconsOld", DeleteMode.clearDirectory, directoryService);
                    // TrustToken
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Network\Cookies-journal", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Network\Trust Tokens-journal", DeleteMode.glob, directoryService);
                    // This journal sits under Safe Browsing Network, a sibling of the Network
                    // folder used by the two calls above. All three are matched through the same
                    // Opera* prefix.
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Safe Browsing Network\Safe Browsing Cookies-journal", DeleteMode.glob, directoryService);
                    // SharedDictionary
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Shared Dictionary\db-journal", DeleteMode.glob, directoryService);
                    // StorageStorage
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\WebStorage\QuotaManager-journal", DeleteMode.glob, directoryService);
                    // ### Web Browsing ###
                    // GPUCache
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\GPUCache", DeleteMode.clearDirectory, directoryService);
                    // JSByteCode
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Code Cache", DeleteMode.clearFilesInDir, directoryService);
                    // ServiceWorker
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\File System", DeleteMode.clearDirectory, directoryService);
                    // File System and Service Worker use clearDirectory, while Code Cache above
                    // uses clearFilesInDir, so folders of the same category are handled in
                    // different modes.
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Service Worker", DeleteMode.clearDirectory, directoryService);
                }
                // ### Web Browsing ###
                // PredictionFiles
                fileUtility.ClearJsonByKey(profileDefault, @"Opera*\Default\Preferences", @"dns_prefetching\host_referral_list", directoryService);
                fileUtility.ClearJsonByKey(profileDefault, @"Opera*\Default\Preferences", @"dns_prefetching\startup_list", directoryService);
                // QuicTransportTokens
                fileUtility.ClearJsonByKey(profileDefault, @"Opera*\Default\Preferences", @"net\http_server_properties\servers", directoryService);
                return directoryService;
            }
            catch (OperationCanceledException)
            {
                // Cancellation returns the partly filled service instead of an error result.
                return directoryService;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing cache in Opera browser");
                // Any other exception is logged and reported as null, so callers must tell this
                // apart from a service with no entries.
                return null;
            }

        }

        /// <summary>
        /// Cleans Opera cookies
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
                    // ### Web Browsing ###
                    // Cookies
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Cookies", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Cookies-journal", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Extension Cookies", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Extension Cookies-journal", DeleteMode.glob, directoryService);
                    // IndexedDB is the only folder in this list and uses clearDirectory; the other
                    // entries are single files matched by glob.
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\IndexedDB", DeleteMode.clearDirectory, directoryService);
                    // These two calls use AppData\Opera as their base instead of profileDefault,
                    // covering cookies4.dat both directly inside each Opera* folder and one level
                    // deeper under its profile subfolder.
                    fileUtility.DeleteByPath(AppData, @"Opera\Opera*\cookies4.dat", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(AppData, @"Opera\Opera*\profile\cookies4.dat", DeleteMode.glob, directoryService);
                }
                return directoryService;
            }
            catch (OperationCanceledException)
            {
                // Entries gathered before cancellation are kept in the returned service.
                return directoryService;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing cookies in Opera browser");
                return null;
            }
        }

        /// <summary>
        /// Cleans Opera history
        /// </summary>
        public async Task<GarbageDirectoryService> ClearHistory(GarbageResult garbageResult)
        {
            GarbageDirectoryService directoryService = new GarbageDirectoryService(garbageResult);
            try
            {
                // Clearing mode hands the History and Favicons databases to the Chromium helpers.
                // It passes the Opera*-prefixed relative path with profileDefault as base and does
                // not pass directoryService.
                if (garbageResult.IsClearingMode)
                {
                    // History
                    ClearChromeHistory(profileDefault, @"Opera*\Default\History");
                    // HistoryFaviconsFiles                        
                    ClearChromeFavicons(profileDefault, @"Opera*\Default\Favicons");
                }
                if (garbageResult.IsAnalizeMode)
                {
                    // HistoryPredictorFile
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\History Provider Cache", DeleteMode.glob, directoryService);
                    // Only the Favicons journal is listed here; the Favicons database itself is
                    // handled by ClearChromeFavicons, and only in clearing mode.
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Favicons-journal", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Network Action Predictor", DeleteMode.glob, directoryService);
                    // Origin Bound Certs-journal
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Origin Bound Certs-journal", DeleteMode.glob, directoryService);
                    // HistoryTopSitesFiles
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Shortcuts", DeleteMode.glob, directoryService);
                    // HistoryVLinkProviderFile
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\Visited Links", DeleteMode.glob, directoryService);
                    // HistoryWebStorageFiles
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\QuotaManager", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\QuotaManager-journal", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\JumpListIconsOld", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(profileDefault, @"Opera*\Default\JumpListIcons", DeleteMode.glob, directoryService);
                    // PastDownloadFile
                    fileUtility.DeleteByPath(AppData, @"Opera\Opera*\download.dat", DeleteMode.glob, directoryService);
                    // The glob above matches download.dat directly inside each Opera* folder. This
                    // fixed path sits one level deeper under profile, so it is listed separately
                    // and uses deleteFile because it has no wildcard.
                    fileUtility.DeleteByPath(AppData, @"Opera\Opera\profile\download.dat", DeleteMode.deleteFile, directoryService);
                    // AutocompleteFile
                    fileUtility.DeleteByPath(AppData, @"Opera\Opera*\search_field_history.dat", DeleteMode.deleteFile, directoryService);
                    // HistoryFiles
                    fileUtility.DeleteByPath(AppData, @"Opera\Opera\profile\global.dat", DeleteMode.deleteFile, directoryService);
                    // Fixed paths under Opera\Opera\profile use deleteFile, while the Opera*
                    // variants further down cover the same file names through glob mode.
                    fileUtility.DeleteByPath(AppData, @"Opera\Opera\profile\typed_history.xml", DeleteMode.deleteFile, directoryService);
                    fileUtility.DeleteByPath(AppData, @"Opera\Opera\profile\vlink4.dat", DeleteMode.deleteFile, directoryService);
                    // HistoryTopSitesFiles
                    fileUtility.DeleteByPath(LocalApplicationData, @"Opera\Opera\profile\vps\????\md.dat", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(AppData, @"Opera\Opera*\global_history.dat", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(AppData, @"Opera\Opera*\typed_history.xml", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(AppData, @"Opera\Opera*\vlink4.dat", DeleteMode.glob, directoryService);
                    // The icon and vps patterns are rooted at LocalApplicationData, while the rest
                    // of this block uses AppData. Each icon extension needs its own call because
                    // every call takes a single pattern.
                    fileUtility.DeleteByPath(LocalApplicationData, @"Opera\Opera*\icons\*.gif", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(LocalApplicationData, @"Opera\Opera*\icons\*.ico", DeleteMode.glob, directoryService);
                    fileUtility.DeleteByPath(LocalApplicationData, @"Opera\Opera*\icons\*.idx", DeleteMode.glob, directoryService);
                    // Each ? matches exactly one character, so vps\abcd\md.dat matches while
                    // vps\abc\md.dat does not.
                    fileUtility.DeleteByPath(LocalApplicationData, @"Opera\Opera*\vps\????\md.dat", DeleteMode.glob, directoryService);
                }
                return directoryService;
            }
            catch (OperationCanceledException)
            {
                // Cancellation returns whatever the service recorded up to that point.
                return directoryService;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing search and download history files in Opera browser");
                // Any other exception ends with a logged error and a null result.
                return null;
            }
        }
    }
}
