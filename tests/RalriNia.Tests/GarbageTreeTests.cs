/*
 * Checks how check states and totals move through the group, app, category and directory tree that
 * a scan builds. The Scan helper runs a cleaner's categories with one shared Analize result and
 * sets the Parent links by hand, so GarbageUtility can walk up and down the tree. Other tests
 * cover the recommended values after a scan, discarding results, a folder with no items counting
 * as one item, and which cleaner types ConfigCleaner gives each group.
 */
using RalriNia.Controller.Cleaners;
using RalriNia.Controller.Cleaners.Base;
using RalriNia.Controller.Cleaners.WinDownloads;
using RalriNia.Controller.Services;
using RalriNia.Controller.Utilities;
using RalriNia.Model;
using RalriNia.Model.Annotation;
using RalriNia.Model.Enums;
using RalriNia.Model.Garbage;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

namespace RalriNia.Tests
{
    public class GarbageTreeTests
    {
        /// <summary>
        /// Scans a cleaner's categories into a new app of the group, wired as the runner and
        /// BaseCleaner.ExecutorCategoryFuncs wire them (without the scanning page).
        /// </summary>
        private static async Task<GarbageApp> Scan(BaseCleaner cleaner, GarbageGroup group)
        {
            // A single result is shared by all of the cleaner's categories.
            var result = new GarbageResult(GaldeVexMode.Analize);
            var app = new GarbageApp { Name = cleaner.AppName, TitleName = cleaner.AppName, Parent = group };
            foreach (var category in cleaner.GetCategories(result))
            {
                // The Parent links are what ChangeParentStatus follows up to the group; without
                // them the ancestors below would not update.
                category.Parent = app;
                // The category's own function runs in analysis mode; its model becomes the
                // category's directory.
                category.GarbageDirectory = (await category.funcClearing(result)).GetModel();
                category.GarbageDirectory.Parent = category;
                app.GarbageCategories.Add(category);
            }
            group.GarbageApp.Add(app);
            return app;
        }

        [Fact]
        public async Task CheckingAFileUpdatesItsAncestorsAndTheTotals()
        {
            using var temp = new TempFolder();
            temp.CreateFile("home/Downloads/a.txt", 100);
            string pathB = temp.CreateFile("home/Downloads/sub/b.txt", 200);
            temp.CreateFile("home/Downloads/sub/c.txt", 300);
            var group = new GarbageGroup { Tag = EnumCleanerMenu.Downloads };
            var app = await Scan(new DownloadsFolder(), group);
            var category = app.GarbageCategories.Single();
            var folder = category.GarbageDirectory.Items.OfType<GarbageDirectory>().Single();
            var fileB = folder.Items.Single(x => x.Name == pathB);
            var utility = new GarbageUtility();
            var ancestors = new GarbageBase[] { folder, category, app, group };

            fileB.IsChecked = false;
            utility.ChangeParentStatus(fileB);
            Assert.All(ancestors, x => Assert.Null(x.IsChecked));
            // After b is unchecked, a.txt and c.txt remain: 100 + 300 = 400 bytes, 2
            // checked-or-null items out of 3.
            Assert.Equal((400, 2, 3), (group.TotalSize, group.CountIsCheckedOrNullItems, group.CountItems));

            // Visits c.txt from the sub folder and a.txt from the category root, skipping the
            // folder itself; fileB is unchecked again.
            foreach (var file in folder.Items.Concat(category.GarbageDirectory.Items).Where(x => x != folder))
            {
                file.IsChecked = false;
                utility.ChangeParentStatus(file);
            }
            // With every file unchecked, each ancestor becomes false instead of null.
            Assert.All(ancestors, x => Assert.False(x.IsChecked));
            // Unchecked items add nothing to the size, but CountItems still counts all 3.
            Assert.Equal((0, 0, 3), (group.TotalSize, group.CountIsCheckedOrNullItems, group.CountItems));

            // Checks everything below the app; the second call carries the new state up to the
            // group.
            utility.ChangeChildStatus(app, true);
            utility.ChangeParentStatus(app);
            Assert.True(fileB.IsChecked);
            Assert.True(group.IsChecked);
            // 100 + 200 + 300.
            Assert.Equal(600, group.TotalSize);
        }

        [Fact]
        public void AFolderListedWithoutItemsCountsAsOneItemOfItsSize()
        {
            var service = new GarbageDirectoryService(new GarbageResult(GaldeVexMode.Analize));
            // A directory with Size set and no Items, as a recycled folder is listed.
            service.AddItem(new GarbageDirectory { Name = "recycled folder", Size = 700 });
            service.AddItem(new GarbageFile { Name = "recycled file", Size = 50 });
            var category = new GarbageCategory { GarbageDirectory = service.GetModel() };

            // The empty folder counts as one item of 700, so 700 + 50 = 750 across 2 items.
            Assert.Equal((750, 2, 2), (category.TotalSize, category.CountIsCheckedOrNullItems, category.CountItems));
            Assert.Equal(2, category.GetChild.Count);
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public async Task RecommendedValuesLeaveTheDownloadsUncheckedAfterASmartScanOnly(bool isSmartScan, bool downloadsChecked)
        {
            using var temp = new TempFolder();
            temp.CreateFile("home/Downloads/a.txt", 100);
            var downloads = new GarbageGroup { Tag = EnumCleanerMenu.Downloads };
            var app = await Scan(new DownloadsFolder(), downloads);
            var other = new GarbageGroup { Tag = EnumCleanerMenu.Recycle, IsChecked = false };
            var groups = new List<GarbageGroup> { other, downloads };
            // The Downloads group starts in the opposite state from the one expected, so the call
            // below has to change it.
            new GarbageUtility().ChangeChildStatus(downloads, !downloadsChecked);

            // The other group starts unchecked and must come back checked in both cases.
            new GarbageUtility().SetItemsToRecommendedValues(groups, isSmartScan);

            Assert.True(other.IsChecked);
            // For example, with isSmartScan true the group starts checked and ends unchecked, and
            // its size drops to 0.
            Assert.Equal(downloadsChecked, downloads.IsChecked);
            Assert.Equal(downloadsChecked, app.GarbageCategories.Single().GarbageDirectory.Items.Single().IsChecked);
            Assert.Equal(downloadsChecked ? 100 : 0, downloads.TotalSize);
        }

        [Fact]
        public void DiscardingTheResultsEmptiesTheGroups()
        {
            var group = new GarbageGroup { GarbageApp = { new GarbageApp() } };
            var groups = new List<GarbageGroup> { group };

            new GarbageUtility().ForceGarbageClear(groups);

            // Both the list of groups and each group's app list are emptied.
            Assert.Empty(groups);
            Assert.Empty(group.GarbageApp);
        }

        [Fact]
        public void EachGroupRunsItsCleaners()
        {
            var configCleaner = new ConfigCleaner();
            var expected = new Dictionary<EnumCleanerMenu, string[]>
            {
                [EnumCleanerMenu.SmartScan] = new string[0],
                [EnumCleanerMenu.WindowsTrash] = new[] { "WindowsTrash", "WinExplorer" },
                [EnumCleanerMenu.Browsers] = new[] { "GoogleChrome", "MicrosoftEdge", "Opera", "YandexBrowser", "FireFox" },
                [EnumCleanerMenu.Mails] = new[] { "Thunderbird", "WindowsMail" },
                [EnumCleanerMenu.Downloads] = new[] { "DownloadsFolder" },
                [EnumCleanerMenu.Recycle] = new[] { "Recycle" },
            };

            // Checks the tags of the groups and their order against the keys written here;
            // SmartScan comes first and has no cleaners.
            Assert.Equal(expected.Keys, configCleaner.GetGabageGroups().Select(x => x.Tag));
            foreach (var groupMenu in configCleaner.groupMenus)
            {
                Assert.Equal(expected[groupMenu.Tag], groupMenu.types.Select(x => x.Name));
                // Every cleaner type also carries CleanerAttribute.
                Assert.All(groupMenu.types, x => Assert.NotNull(x.GetCustomAttribute<CleanerAttribute>()));
            }
        }
    }
}
