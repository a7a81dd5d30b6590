/*
 * Registers a hidden cleaner with one category that scans the current user's Downloads folder. In
 * analysis mode ClearFolderDownloads asks FileUtility for the folder's structure with a depth of
 * 3. It then moves the resulting items into a fresh GarbageDirectoryService. In any other mode it
 * returns that service empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

using RalriNia.Model;
using RalriNia.Model.ComponentModel;
using RalriNia.Model.Garbage;
using RalriNia.Controller.Utilities;
using RalriNia.Model.Annotation;
using RalriNia.Controller.Cleaners.Explorer;
using RalriNia.Controller.Cleaners.SystemInfo;
using RalriNia.Controller.Cleaners.Base;
using RalriNia.Controller.Services;

namespace RalriNia.Controller.Cleaners.WinDownloads
{
    [Cleaner]
    public class DownloadsFolder : BaseCleaner
    {
        #region Properties
        public override string AppPath => "";
        public override string AppName => LocService.GetString("DownloadsTitle");
        public override string ProcessName => "";
        public override MenuIcon Icon => new MenuIcon() { Name = "ChromeIcon" };
        public override bool IsVisible => false;
        #endregion Properties

        /// <summary>
        /// Created once per cleaner instance and reused by every scan.
        /// </summary>
        FileUtility fileUtility;


        public DownloadsFolder()
        {
            fileUtility = new FileUtility();
        }

        public override List<GarbageCategory> GetCategories(GarbageResult garbageResult)
        {
            return new List<GarbageCategory>()
            {
                new GarbageCategory()
                {
                    Name = "downloads",
                    TitleName = LocService.GetString("DownloadFolder"),
                    Description = LocService.GetString("SearchUnNeedFiles"),
                    funcClearing = result => ClearFolderDownloads(result)
                }
            };
        }

        #region Clearing
        /// <summary>
        /// Has no await, so the scan runs synchronously on the caller's thread and the task is
        /// already complete when returned.
        /// </summary>
        public async Task<GarbageDirectoryService> ClearFolderDownloads(GarbageResult garbageResult)
        {
            GarbageDirectoryService garbageDirectoryService = new GarbageDirectoryService(garbageResult);

            int maxDepth = 3;
            try
            {
               
                if (garbageResult.IsAnalizeMode)
                {
                    string path = Path.Combine(UserProfile, "Downloads");
                    GarbageDirectory newDirectory = fileUtility.GetDirectoryStructure(new DirectoryInfo(path), maxDepth, garbageDirectoryService.GetModel());
                    garbageDirectoryService.AssignNewItems(newDirectory.Items);
                }
                
                return garbageDirectoryService;
            }
            catch (OperationCanceledException)
            {
                // If cancellation comes from the structure scan, AssignNewItems has not run, so
                // the service comes back with no items.
                return garbageDirectoryService;
            }
            catch (Exception ex)
            {
                // Other errors are logged and give null instead of a service, so callers must
                // allow for a null result.
                LoggerService.LogError(ex, "Error clearing Download folder");
                
                return null;
            }
        }
        #endregion Clearing
    }
}
