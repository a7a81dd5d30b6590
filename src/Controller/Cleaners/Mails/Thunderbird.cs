using RalriNia.Controller.Cleaners.Base;
using RalriNia.Controller.Services;
using RalriNia.Controller.Utilities;
using RalriNia.Model;
using RalriNia.Model.Annotation;
using RalriNia.Model.ComponentModel;
using RalriNia.Model.Enums;
using RalriNia.Model.Garbage;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalriNia.Controller.Cleaners.Mails
{
    /// <summary>
    /// Thunderbird keeps its profiles under roaming AppData, while its cache2 and startupCache
    /// folders live under local AppData.
    /// </summary>
    [Cleaner]
    public class Thunderbird : BaseCleaner
    {
        private readonly string mainPath;
        private readonly string profile;
        private readonly FileUtility fileUtility;
        public Thunderbird()
        {
            fileUtility = new FileUtility();
            //main path %AppData%\Thunderbird
            mainPath = $@"{AppData}\Thunderbird";
            //profile path %AppData%\Thunderbird\Profiles
            profile = $@"{AppData}\Thunderbird\Profiles";
        }

        public override string AppPath => mainPath;
        public override string AppName => "Thunderbird";
        /// <summary>
        /// Process name without the .exe extension, unlike the Chromium cleaner.
        /// </summary>
        public override string ProcessName => "thunderbird";

        public override MenuIcon Icon => new MenuIcon()
        { Name = "ThunderbirdIcon", Width = 30, Height = 30 };

        public override bool IsVisible => true;

        /// <summary>
        /// A method to retrieve the categories of garbage that can be cleared for the Thunderbird email client.
        /// </summary>
        /// <param name="garbageResult">The GarbageResult object representing the garbage results.</param>
        /// <returns>A list of GarbageCategory objects representing the categories of garbage.</returns>
        public override List<GarbageCategory> GetCategories(GarbageResult garbageResult)
        {

            return new List<GarbageCategory>()
            {
                new GarbageCategory()
                {
                    // Both categories share one description string, so their tooltips are the
                    // same.
                    Name = "cache",
                    TitleName = LocService.GetString("CacheFiles"),
                    Description = LocService.GetString("MailThunderbirdScan"),
                    Icon = new MenuIcon()
                        { Name = "GarbageBrowserCache", Height = 30, Width = 30},
                    funcClearing = (result) => ClearCache(result)
                },
                new GarbageCategory()
                {
                    Name = "cookies",
                    TitleName = LocService.GetString("CookieFiles"),
                    Icon = new MenuIcon()
                        { Name = "GarbageBrowserCookie", Height = 30, Width = 30},
                    Description = LocService.GetString("MailThunderbirdScan"),
                    funcClearing = (async result => await ClearCookies(result))
                },
            };
        }

        /// <summary>
        /// A method to clear the cache for the Thunderbird email client.
        /// </summary>
        /// <param name="garbageResult">The garbage result.</param>
        /// <returns>The status of the cache cleaning operation.</returns>
        public async Task<GarbageDirectoryService> ClearCache(GarbageResult garbageResult)
        {
            GarbageDirectoryService garbageDirectory = new GarbageDirectoryService(garbageResult);
            try
            {
                // File paths are gathered only in analysis mode; in clearing mode the method
                // returns the collector as-is, so the removal appears to be done elsewhere from
                // that earlier result.
                if (garbageResult.IsAnalizeMode)
                {
                    // The first wildcard matches every profile folder, so each profile's Cache is
                    // emptied while the folder itself is kept.
                    fileUtility.DeleteByPath(profile, @"*\Cache", DeleteMode.clearDirectory,
                        garbageDirectory);
                    fileUtility.DeleteByPath(LocalApplicationData, @"Thunderbird\Profiles\*\cache2", DeleteMode.clearDirectory,
                       garbageDirectory);
                    fileUtility.DeleteByPath(LocalApplicationData, @"Thunderbird\Profiles\*\startupCache",
                        DeleteMode.clearDirectory, garbageDirectory);
                }
                return garbageDirectory;
            }
            catch (OperationCanceledException ex) // Capture operation cancellation
            {
                return garbageDirectory; // Return current results
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing cache in Thunderbird mail client");
                // Null marks a failed category; an empty collector means nothing was found.
                return null;
            }
        }

        /// <summary>
        /// A method to clear the cookies for the Thunderbird email client.
        /// </summary>
        /// <param name="garbageResult">The garbage result.</param>
        /// <returns>The status of the cookie cleaning operation.</returns>
        public async Task<GarbageDirectoryService> ClearCookies(GarbageResult garbageResult)
        {
            GarbageDirectoryService garbageDirectory = new GarbageDirectoryService(garbageResult);
            try
            {
                if (garbageResult.IsAnalizeMode)
                {
                    // The whole cookie database is matched, so all stored cookies for each profile
                    // go with it.
                    fileUtility.DeleteByPath(profile, @"*\cookies.sqlite", DeleteMode.glob,
                        garbageDirectory);
                }
                return garbageDirectory;
            }
            catch (OperationCanceledException ex) // Capture operation cancellation
            {
                return garbageDirectory; // Return current results
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing cookies in Thunderbird email client");
                return null;
            }
        }
    }
}
