/*
 * Runs the analysis pass for one chosen group, or for each group a smart scan has enabled. For
 * every cleaner type in a group, it creates an instance by reflection, skips cleaners that are not
 * installed, and awaits the cleaner's category functions in analysis mode. Each app is added to
 * its group once that finishes. Cancellation through AsyncHelper is checked before each group and
 * each cleaner, and the groups reached so far are returned.
 */
using RalriNia.Controller.Cleaners.Base;
using RalriNia.Controller.Utilities;
using RalriNia.Controller.Utilities.Prefetch;
using RalriNia.Model;
using RalriNia.Model.Annotation;
using RalriNia.Model.Enums;
using RalriNia.Model.Garbage;
using RalriNia.View.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace RalriNia.Controller.Cleaners
{
    /// <summary>
    /// Runs the analysis pass of a group's cleaners.
    /// </summary>
    public class GaldeVexRunner
    {
        /// <summary>
        /// A smart scan runs the groups chosen in the settings, any other group runs itself. Stops
        /// when the scan is cancelled and returns the groups with what was found.
        /// </summary>
        public async Task<List<GarbageGroup>> RunGroups(GarbageGroup selectedGarbageGroup)
        {
            // This instance also provides groupMenus further down, because the GarbageGroup copies
            // carry no types.
            var configCleaner = new ConfigCleaner();
            var groupForSmartScan = SettingsUtility.GetSettings().GroupForSmartScan;
            // A smart scan with {WindowsTrash: true, Browsers: false} keeps only WindowsTrash, and
            // a group missing from the dictionary counts as off. Choosing Browsers keeps only the
            // group whose Tag equals Browsers.
            var garbageGroups = configCleaner.GetGabageGroups()
                .Where(x => selectedGarbageGroup.Tag == EnumCleanerMenu.SmartScan
                    ? groupForSmartScan.TryGetValue(x.Tag, out bool isSelected) && isSelected
                    : x.Tag == selectedGarbageGroup.Tag)
                .ToList();

            var result = new List<GarbageGroup>();
            foreach (var garbageGroup in garbageGroups)
            {
                if (AsyncHelper.IsCancellationRequested())
                    break;

                PageScaning.UpdateGroupName(garbageGroup.TitleName);
                // The group is added before its cleaners run, so a cancelled group still comes
                // back with the apps already found.
                result.Add(garbageGroup);

                // The Tag always matches here, because garbageGroups was built from this same
                // groupMenus list.
                var types = configCleaner.groupMenus.First(x => x.Tag == garbageGroup.Tag).types;
                foreach (var type in types.Where(x => x.GetCustomAttribute<CleanerAttribute>() != null))
                {
                    if (AsyncHelper.IsCancellationRequested())
                        break;

                    // Needs a parameterless constructor and a type derived from BaseCleaner, or
                    // the call or the cast throws.
                    var cleaner = (BaseCleaner)Activator.CreateInstance(type);
                    if (!cleaner.IsInstalled())
                        continue;

                    var garbageApp = new GarbageApp()
                    {
                        Name = cleaner.AppName,
                        TitleName = cleaner.AppName,
                        ProcessName = cleaner.ProcessName,
                        IsVisible = cleaner.IsVisible,
                        Icon = cleaner.Icon,
                        Parent = garbageGroup
                    };
                    // Parent is set before this call, so the categories it fills can refer up to
                    // the group.
                    garbageApp.GarbageCategories = await cleaner.ExecutorCategoryFuncs(new GarbageResult(GaldeVexMode.Analize), garbageApp);
                    garbageGroup.GarbageApp.Add(garbageApp);
                }
            }

            return result;
        }
    }
}
