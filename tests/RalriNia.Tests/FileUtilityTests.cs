using RalriNia.Controller.Services;
using RalriNia.Controller.Utilities;
using RalriNia.Model;
using RalriNia.Model.Enums;
using RalriNia.Model.Garbage;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace RalriNia.Tests
{
    public class FileUtilityTests
    {
        /// <summary>
        /// Defaults to analysis, which records matches without deleting anything.
        /// </summary>
        private static GarbageDirectoryService Service(GaldeVexMode mode = GaldeVexMode.Analize) => new GarbageDirectoryService(new GarbageResult(mode));

        [Theory]
        [InlineData("d?ta\\f1.bin", DeleteMode.deleteFile, "data/f1.bin", 1)]
        [InlineData("data/f?.bin", DeleteMode.glob, "data/f1.bin", 1)]
        [InlineData("*\\f*", DeleteMode.glob, "data/f1.bin data/f10.bin data/f3.log", 15)]
        [InlineData("dat?", DeleteMode.deleteDirectory, "data", 17)]
        [InlineData("data", DeleteMode.clearDirectory, "data/f1.bin data/f10.bin data/f3.log data/sub", 17)]
        [InlineData("da*", DeleteMode.clearFilesInDir, "data/f1.bin data/f10.bin data/f3.log", 15)]
        [InlineData("*\\sub", DeleteMode.clearFilesInDir, "data/sub/f2.bin", 2)]
        [InlineData("dat", DeleteMode.deleteDirectory, "", 0)]
        [InlineData("data\\f1.bin", DeleteMode.clearDirectory, "", 0)]
        public void DeleteByPathRecordsTheMatchesByMode(string relativePath, DeleteMode mode, string expected, long size)
        {
            // The fixture sizes are f1 1, f10 10, f3.log 4 and sub/f2 2, 17 in all. A folder
            // recorded as one item carries its whole size: "dat?" gives 17. clearFilesInDir leaves
            // out the subfolder: 1 + 10 + 4 = 15.
            using var temp = new TempFolder();
            string basePath = Path.Combine(temp.Root, "base");
            temp.CreateFile("base/data/f1.bin", 1);
            temp.CreateFile("base/data/f10.bin", 10);
            temp.CreateFile("base/data/f3.log", 4);
            temp.CreateFile("base/data/sub/f2.bin", 2);
            var service = Service();

            new FileUtility().DeleteByPath(basePath, relativePath, mode, service);

            var names = service.GetModel().Items.Select(x => Path.GetRelativePath(basePath, x.Name)).OrderBy(x => x, StringComparer.Ordinal);
            Assert.Equal(expected, string.Join(" ", names));
            Assert.Equal(size, service.GetModel().TotalSize);
            // All four files remain: analysis deletes nothing.
            Assert.Equal(4, Directory.GetFiles(basePath, "*", SearchOption.AllDirectories).Length);
        }

        [Fact]
        public void DeleteByPathRecordsNothingWithoutABasePath()
        {
            var service = Service();

            // A null or empty base path records nothing, whatever the mode.
            new FileUtility().DeleteByPath(null, "*", DeleteMode.glob, service);
            new FileUtility().DeleteByPath("", "*", DeleteMode.clearDirectory, service);

            Assert.Empty(service.GetModel().Items);
        }

        [Fact]
        public void DeleteByPathSkipsAFileInUseWhenCheckingCanDelete()
        {
            using var temp = new TempFolder();
            string free = temp.CreateFile("trash/a.log");
            string held = temp.CreateFile("trash/b.log");
            var service = Service();
            // Files that cannot be opened for deletion are left out.
            service.garbageResult.IsCheckingCanDelete = true;

            // FileShare.None holds b.log exclusively, so only a.log may be recorded.
            using (new FileStream(held, FileMode.Open, FileAccess.Read, FileShare.None))
                new FileUtility().DeleteByPath(temp.Root, "trash\\*.log", DeleteMode.glob, service);

            Assert.Equal(free, service.GetModel().Items.Single().Name);
        }

        [Fact]
        public void ClearTempFolderRecordsOneFolderOnce()
        {
            using var temp = new TempFolder();
            temp.CreateFile("tmp/a", 3);
            temp.CreateFile("tmp/sub/b", 4);
            string path = Path.Combine(temp.Root, "tmp");
            var service = Service();

            // A null path records nothing. The same folder, with or without a trailing separator,
            // is recorded only once: 2 items, 3 + 4 = 7 bytes.
            new FileUtility().ClearTempFolder(null, service);
            new FileUtility().ClearTempFolder(path, service);
            new FileUtility().ClearTempFolder(path + "/", service);

            Assert.Equal(2, service.GetModel().Items.Count);
            Assert.Equal(7, service.GetModel().TotalSize);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ClearJsonByKeyRecordsTheKeyAndRemovesItOnlyWhenChecked(bool isChecked)
        {
            using var temp = new TempFolder();
            string file = temp.CreateFile("Opera Stable/Default/Preferences");
            // The date-shaped text must come back unchanged after the rewrite, not reformatted.
            string json = "{\"net\":{\"http_server_properties\":{\"servers\":[1,2],\"version\":5}},\"other\":\"2024-01-01T00:00:00.000Z\"}";
            File.WriteAllText(file, json);
            var analysis = Service();
            var fileUtility = new FileUtility();

            fileUtility.ClearJsonByKey(temp.Root, "Opera*\\Default\\Preferences", "net\\http_server_properties\\servers", analysis);
            // A key path that is not in the file records nothing.
            fileUtility.ClearJsonByKey(temp.Root, "Opera*\\Default\\Preferences", "net\\missing", analysis);

            var entry = analysis.GetModel().Items.Single();
            // The entry name is the file path joined with the key path by backslashes.
            Assert.Equal((file + "\\net\\http_server_properties\\servers", 5L, StatisticsMode.isOperation), (entry.Name, entry.Size, entry.StatisticsMode));
            // Analysis leaves the file as it was.
            Assert.Equal(json, File.ReadAllText(file));

            entry.IsChecked = isChecked;
            var clearing = Service(GaldeVexMode.Clearing);
            // The clearing pass acts on the items the analysis recorded, checked or not.
            clearing.garbageResult.garbageItems = analysis.GetModel().Items;
            fileUtility.ClearJsonByKey(temp.Root, "Opera*\\Default\\Preferences", "net\\http_server_properties\\servers", clearing);

            // Only the key goes; the rest is written back as it was read.
            Assert.Equal(isChecked ? json.Replace("\"servers\":[1,2],", "") : json, File.ReadAllText(file));
        }

        /// <summary>
        /// 1536 / 1024 = 1.5 KB, 3355443 / 1048576 ≈ 3.2 MB and 1181116006 / 1073741824 ≈ 1.1 GB.
        /// Sizes below 1024 stay in bytes.
        /// </summary>
        [Theory]
        [InlineData(0, "0 B")]
        [InlineData(512, "512 B")]
        [InlineData(1536, "1.5 KB")]
        [InlineData(3355443, "3.2 MB")]
        [InlineData(1181116006, "1.1 GB")]
        public void FormatFileSizePicksTheUnit(long bytes, string expected)
        {
            Assert.Equal(expected, new FileUtility().FormatFileSize(bytes));
        }
    }
}
