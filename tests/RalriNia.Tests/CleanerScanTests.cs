/*
 * Checks that each cleaner's analysis pass records the expected files and sizes from a fake user
 * folder tree and deletes nothing. Each test builds files in a TempFolder, runs one cleaner method
 * with a fresh Analize-mode GarbageResult, and reads the tree through GetModel. The Chrome tests
 * also feed the analysis items back through a Clearing-mode result on the same cleaner.
 */
using RalriNia.Controller.Cleaners.Browsers;
using RalriNia.Controller.Cleaners.Mails;
using RalriNia.Controller.Cleaners.ServiceGarbage;
using RalriNia.Controller.Cleaners.WinDownloads;
using RalriNia.Model;
using RalriNia.Model.Garbage;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace RalriNia.Tests
{
    public class CleanerScanTests
    {
        /// <summary>
        /// Relative to the temp root, starting in local, the folder TempFolder points local
        /// application data at; the backslashes stay inside folder names.
        /// </summary>
        private const string ChromeData = "local\\Google\\Chrome\\User Data";

        /// <summary>
        /// A new result for every call, so one scan's items never leak into the next.
        /// </summary>
        private static GarbageResult Analysis() => new GarbageResult(GaldeVexMode.Analize);

        /// <summary>
        /// Only the top-level item names, sorted ordinally, so assertions do not depend on the
        /// order the cleaner found them in.
        /// </summary>
        private static string[] Names(GarbageDirectory model) => model.Items.Select(x => x.Name).OrderBy(x => x, StringComparer.Ordinal).ToArray();

        [Fact]
        public async Task ChromeScanRecordsCacheAndCookiesAndDeletesNothing()
        {
            // Disposing removes the tree and restores the user folder variables for the next test.
            using var temp = new TempFolder();
            string cache = temp.CreateFile(ChromeData + "/Default/Cache/data_1", 100);
            string cacheNested = temp.CreateFile(ChromeData + "/Default/Cache/index/data_2", 5);
            string shutdownTmp = temp.CreateFile(ChromeData + "/Btemp.tmp", 3);
            string cookies = temp.CreateFile(ChromeData + "/Default/Network/Cookies", 30);
            string indexedDb = temp.CreateFile(ChromeData + "/Default/IndexedDB/site/db", 7);
            var chrome = new GoogleChrome();

            var cacheModel = (await chrome.ClearCache(Analysis())).GetModel();
            var cookieModel = (await chrome.ClearCookies(Analysis())).GetModel();

            // Cache is cleared of its own files only; IndexedDB of all it holds.
            Assert.Equal(new[] { shutdownTmp, cache }, Names(cacheModel));
            // 100 from data_1 plus 3 from Btemp.tmp; the 5 bytes of data_2 under Cache/index are
            // not counted.
            Assert.Equal(103, cacheModel.TotalSize);
            // The IndexedDB site folder is listed as one directory item next to the Cookies file;
            // ordinally "IndexedDB" sorts before "Network".
            Assert.Equal(new[] { Path.GetDirectoryName(indexedDb), cookies }, Names(cookieModel));
            // The one item that is not the Cookies file must be a directory, and its only child is
            // the db file.
            var site = Assert.IsType<GarbageDirectory>(cookieModel.Items.Single(x => x.Name != cookies));
            Assert.Equal(indexedDb, site.Items.Single().Name);
            // 30 for Cookies plus 7 for the db file inside the site folder.
            Assert.Equal(37, cookieModel.TotalSize);
            // Analysis mode must leave every file on disk, including the nested one it skipped.
            Assert.All(new[] { cache, cacheNested, shutdownTmp, cookies, indexedDb }, x => Assert.True(File.Exists(x)));
        }

        [Fact]
        public async Task ChromeClearingPassDeletesNoFileByItself()
        {
            using var temp = new TempFolder();
            string cache = temp.CreateFile(ChromeData + "/Default/Cache/data_1", 100);
            string cookies = temp.CreateFile(ChromeData + "/Default/Cookies", 30);
            var chrome = new GoogleChrome();
            // Items from separate analysis runs are handed to the clearing pass below, one
            // category at a time.
            var cacheItems = (await chrome.ClearCache(Analysis())).GetModel().Items;
            var cookieItems = (await chrome.ClearCookies(Analysis())).GetModel().Items;

            // The same Clearing result is reused; only its item list is swapped before each call.
            var clearing = new GarbageResult(GaldeVexMode.Clearing) { garbageItems = cacheItems };
            await chrome.ClearCache(clearing);
            clearing.garbageItems = cookieItems;
            await chrome.ClearCookies(clearing);

            // Both files are still present after the clearing calls.
            Assert.True(File.Exists(cache));
            Assert.True(File.Exists(cookies));
        }

        [Fact]
        public async Task ThunderbirdScanRecordsProfileCaches()
        {
            using var temp = new TempFolder();
            string cache = temp.CreateFile("roaming\\Thunderbird\\Profiles/abc.default/Cache/x", 4);
            string entry = temp.CreateFile("local/Thunderbird/Profiles/abc.default/cache2/entries/y", 6);

            // Thunderbird caches sit under both roaming and local profiles; the roaming part of
            // the path joins with backslashes.
            var model = (await new Thunderbird().ClearCache(Analysis())).GetModel();

            // The cache2/entries folder shows up as one directory item and the roaming Cache file
            // as a file item; "local" sorts before "roaming", and 4 + 6 gives the 10 below.
            Assert.Equal(new[] { Path.GetDirectoryName(entry), cache }, Names(model));
            Assert.Equal(10, model.TotalSize);
            Assert.True(File.Exists(entry));
        }

        [Fact]
        public async Task DownloadsScanReadsThreeLevelsAndSizesADeeperFolderAsOneItem()
        {
            using var temp = new TempFolder();
            string file = temp.CreateFile("home/Downloads/a.txt", 10);
            temp.CreateFile("home/Downloads/l1/l2/l3/l4/deep.bin", 50);
            temp.CreateFile("home/Downloads/l1/l2/l3/l4/l5/deeper.bin", 20);

            // Files deeper than three folder levels are not listed one by one; the fourth level
            // becomes a single sized item.
            var model = (await new DownloadsFolder().ClearFolderDownloads(Analysis())).GetModel();

            Assert.Equal(file, model.Items.Single(x => x is not GarbageDirectory).Name);
            // Walks l1, then l2, then l3; each Single also asserts that level holds exactly one
            // item.
            var l3 = (GarbageDirectory)((GarbageDirectory)((GarbageDirectory)model.Items.Single(x => x is GarbageDirectory)).Items.Single()).Items.Single();
            var l4 = Assert.IsType<GarbageDirectory>(l3.Items.Single());
            Assert.Equal(Path.Combine(temp.Home, "Downloads/l1/l2/l3/l4"), l4.Name);
            Assert.Empty(l4.Items);
            // 50 from deep.bin plus 20 from deeper.bin one level further down, so l5 is counted
            // too.
            Assert.Equal(70, l4.Size);
            Assert.Same(l3, l4.Parent);
            // 10 for a.txt plus 70 for the l4 folder.
            Assert.Equal(80, model.TotalSize);
        }

        [Fact]
        public async Task WindowsTrashScanRecordsCrashDumpsOnly()
        {
            using var temp = new TempFolder();
            string dump = temp.CreateFile("local/CrashDumps/app.exe.1234.dmp", 40);
            temp.CreateFile("local/CrashDumps/notes.txt", 5);

            // WinDir is empty here, so the Windows folder's dumps record nothing.
            var model = (await new WindowsTrash().ClearMemDump(Analysis())).GetModel();

            // Single asserts notes.txt was not recorded; only the .dmp file is.
            var item = model.Items.Single();
            Assert.Equal((dump, 40L), (item.Name, item.Size));
            Assert.True(File.Exists(dump));
        }
    }
}
