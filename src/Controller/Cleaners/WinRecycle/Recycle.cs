/*
 * Registers a hidden cleaner with one Recycle Bin category that hands both phases to
 * RecycleUtility. In analysis mode it fills a new GarbageDirectoryService from the bin. Otherwise
 * it deletes the checked items and then keeps only the unchecked ones in the result, so a later
 * pass sees just what is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;

using RalriNia.Model;
using RalriNia.Controller.Utilities;
using RalriNia.Model.ComponentModel;
using RalriNia.Model.Garbage;
using RalriNia.Model.Annotation;
using RalriNia.Controller.Cleaners.Explorer;
using RalriNia.Controller.Cleaners.SystemInfo;
using RalriNia.Controller.Cleaners.Base;
using RalriNia.Controller.Cleaners.WinDownloads;
using RalriNia.Controller.Services;

namespace RalriNia.Controller.Cleaners.WinRecycle
{
    [Cleaner]
    public class Recycle : BaseCleaner
    {
        public override string AppPath => "";
        public override string AppName => LocService.GetString("RecycleTitle");
        public override string ProcessName => "";
        public override MenuIcon Icon => new MenuIcon() { Name = "ChromeIcon" };
        public override bool IsVisible => false;

        public override List<GarbageCategory> GetCategories(GarbageResult garbageResult)
        {
            return new List<GarbageCategory>()
            {
                new GarbageCategory()
                {
                    Name = "recycle",
                    TitleName = LocService.GetString("ClearRecycleFolder"),
                    Description = LocService.GetString("SearchUnNeedFiles"),
                    funcClearing = result => ClearRecycle(result)
                }
            };
        }


        #region Clearing
        /// <summary>
        /// Analysis runs synchronously inside this call; only the delete branch awaits.
        /// </summary>
        public async Task<GarbageDirectoryService> ClearRecycle(GarbageResult garbageResult)
        {
            try
            {
                GarbageDirectoryService garbageCategoryDirectoryService = new GarbageDirectoryService(garbageResult);

                RecycleUtility cleaner = new RecycleUtility();

                if (garbageResult.IsAnalizeMode)
                {
                    // RecycleUtility.ClearRecycle fills the same service it is given, so its
                    // return value is not needed here.
                    cleaner.ClearRecycle(garbageCategoryDirectoryService);
                }
                else
                {
                    // DeleteItems matches checked items by Name before the list is filtered.
                    // Filtering first would leave nothing for it to find.
                    await cleaner.DeleteItems(garbageResult);
                    garbageResult.garbageItems = garbageResult.garbageItems.Where(x => x.IsChecked == false).ToList();
                }

                // In delete mode the service comes back with no items; what remains lives in
                // garbageResult.garbageItems.
                return garbageCategoryDirectoryService;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error emptying Recycle Bin folder");
                
                return null;
            }
        }
        #endregion Clearing
    }
}
