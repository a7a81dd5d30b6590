using RalriNia.Controller.Cleaners.Explorer;
using RalriNia.Controller.Services;
using RalriNia.Controller.Utilities.Prefetch;
using RalriNia.Model;
using RalriNia.Model.Enums;
using RalriNia.Model.Garbage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace RalriNia.Controller.Utilities
{
    /// <summary>
    /// Records what the scan finds (the analysis pass) and deletes the checked items (the clearing
    /// pass). Paths are named in full; wildcards (* and ?) may stand in any segment.
    /// </summary>
    public class FileUtility
    {
        /// <summary>
        /// Simple wildcards (? is one character), names cased as the platform has them, hidden files
        /// included, and folders that can't be read left out.
        /// </summary>
        private static readonly EnumerationOptions options = new EnumerationOptions
        {
            MatchType = MatchType.Simple,
            IgnoreInaccessible = true,
            AttributesToSkip = 0
        };

        private static readonly EnumerationOptions recursive = new EnumerationOptions
        {
            IgnoreInaccessible = true,
            AttributesToSkip = 0,
            RecurseSubdirectories = true
        };

        /// <summary>
        /// Records what the relative path matches under basePath, by mode; deletes nothing.
        /// </summary>
        public void DeleteByPath(string basePath, string relativePath, DeleteMode deleteMode, GarbageDirectoryService service)
        {
            foreach (string match in Find(basePath, relativePath, deleteMode == DeleteMode.deleteFile || deleteMode == DeleteMode.glob))
            {
                AsyncHelper.ThrowIfCancellationRequested();
                Record(match, deleteMode, service);
            }
        }

        /// <summary>
        /// Analysis: records one isOperation entry per matching JSON file that holds the key.
        /// Clearing: removes the key from each file whose recorded entry is still checked.
        /// </summary>
        public void ClearJsonByKey(string basePath, string filePattern, string keyPath, GarbageDirectoryService service)
        {
            foreach (string file in Find(basePath, filePattern, true))
            {
                string name = file + "\\" + keyPath;
                try
                {
                    // Strings that look like dates stay strings, so the file is written back as read.
                    JObject json = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(file), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                    JToken token = json;
                    foreach (string key in keyPath.Split('\\'))
                        token = (token as JObject)?[key];
                    if (token == null)
                        continue;

                    if (service.garbageResult.IsAnalizeMode)
                        service.AddItem(new GarbageFile { Name = name, StatisticsMode = StatisticsMode.isOperation, Size = Encoding.UTF8.GetByteCount(token.ToString(Formatting.None)) });
                    else if (service.garbageResult.garbageItems?.Any(x => x.StatisticsMode == StatisticsMode.isOperation && x.Name == name && x.IsChecked == true) == true)
                    {
                        token.Parent.Remove();
                        File.WriteAllText(file, json.ToString(Formatting.None));
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is JsonException)
                {
                    LoggerService.LogError(ex, "Error reading the key " + name);
                }
            }
        }

        /// <summary>
        /// Records what the TEMP folder holds; a folder already recorded by this service is skipped.
        /// </summary>
        public void ClearTempFolder(string path, GarbageDirectoryService service)
        {
            if (string.IsNullOrEmpty(path))
                return;
            string prefix = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path)) + Path.DirectorySeparatorChar;
            if (!service.GetModel().Items.Any(x => x.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) && Directory.Exists(path))
                Record(path, DeleteMode.clearDirectory, service);
        }

        /// <summary>
        /// Records each file under the OneDrive folder that could be made online-only.
        /// </summary>
        public void OneDriveClearing(string path, GarbageDirectoryService service, OneDriveUtility oneDrive)
        {
            foreach (var file in new DirectoryInfo(path).EnumerateFiles("*", recursive))
            {
                AsyncHelper.ThrowIfCancellationRequested();
                if (oneDrive.SetFileToOnlineOnly(file.FullName, service.garbageResult))
                    service.AddItem(new GarbageFile { Name = file.FullName, Size = file.Length });
            }
        }

        /// <summary>
        /// The folder with its files and subfolders, read to maxDepth levels below it; a folder
        /// past that stands as one item of the size of all it holds.
        /// </summary>
        public GarbageDirectory GetDirectoryStructure(DirectoryInfo directory, int maxDepth, GarbageDirectory parent)
        {
            if (!directory.Exists)
                return new GarbageDirectory { Name = directory.FullName, Parent = parent };
            return ReadDirectory(directory, maxDepth, parent, null);
        }

        /// <summary>
        /// Records one file.
        /// </summary>
        public void DeleteFile(string fullPath, GarbageDirectoryService service)
        {
            AddFile(new FileInfo(fullPath), service);
        }

        /// <summary>
        /// The size in B, KB, MB, GB or TB with at most one decimal, e.g. "1.5 KB".
        /// </summary>
        public string FormatFileSize(long bytes)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double size = bytes;
            int unit = 0;
            for (; size >= 1024 && unit < units.Length - 1; unit++)
                size /= 1024;
            return size.ToString("0.#", CultureInfo.InvariantCulture) + " " + units[unit];
        }

        /// <summary>
        /// Deletes the checked files and folders (a partly checked folder: what is checked in it),
        /// skips what can't be deleted now and entries that are not files, and advances the
        /// progress bar by every item counted as checked.
        /// </summary>
        public void ClearIsCheckedItems(List<GarbageFile> items, GarbageResult garbageResult, GarbageDirectoryService service)
        {
            foreach (var item in items)
            {
                if (item is GarbageDirectory directory && item.IsChecked == null && directory.Items.Count > 0)
                {
                    ClearIsCheckedItems(directory.Items, garbageResult, service);
                    continue;
                }

                long count = item.CountIsCheckedOrNullItems;
                if (count == 0)
                    continue;

                if (item.IsChecked == true && item.StatisticsMode == StatisticsMode.isFile)
                {
                    try
                    {
                        if (item is GarbageDirectory)
                            Directory.Delete(item.Name, true);
                        else
                            File.Delete(item.Name);
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        LoggerService.LogError(ex, "Could not delete " + item.Name);
                    }
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    garbageResult.progressBar.Value += garbageResult.countOnePercent * count;
                });
            }
        }

        /// <summary>
        /// Expands the segments of relativePath (separated by \ or /) below basePath; the last one
        /// matches files or folders. A missing base path matches nothing.
        /// </summary>
        private IEnumerable<string> Find(string basePath, string relativePath, bool files)
        {
            if (string.IsNullOrEmpty(basePath) || !Directory.Exists(basePath))
                return Enumerable.Empty<string>();

            string[] segments = relativePath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            IEnumerable<string> directories = new[] { basePath };
            foreach (string segment in segments.SkipLast(1))
                directories = directories.SelectMany(x => Directory.EnumerateDirectories(x, segment, options));
            return directories.SelectMany(x => files ? Directory.EnumerateFiles(x, segments[^1], options) : Directory.EnumerateDirectories(x, segments[^1], options)).ToList();
        }

        /// <summary>
        /// Reads a folder to depth levels below it; below depth 0 it stands with its total size
        /// and no items. With a service, its IsCheckingCanDelete rule picks the files.
        /// </summary>
        private GarbageDirectory ReadDirectory(DirectoryInfo directory, int depth, GarbageDirectory parent, GarbageDirectoryService service)
        {
            AsyncHelper.ThrowIfCancellationRequested();
            var result = new GarbageDirectory { Name = directory.FullName, Parent = parent };
            if (depth < 0)
            {
                result.Size = directory.EnumerateFiles("*", recursive).Sum(x => x.Length);
                return result;
            }

            foreach (var file in directory.EnumerateFiles("*", options))
                if (service == null || CanRecord(file.FullName, service))
                    result.Items.Add(new GarbageFile { Name = file.FullName, Size = file.Length, Parent = result });
            foreach (var subdirectory in directory.EnumerateDirectories("*", options))
                result.Items.Add(ReadDirectory(subdirectory, depth - 1, result, service));
            return result;
        }

        /// <summary>
        /// Records one match by the mode; what can't be read is logged and skipped.
        /// </summary>
        private void Record(string path, DeleteMode deleteMode, GarbageDirectoryService service)
        {
            try
            {
                if (deleteMode == DeleteMode.deleteFile || deleteMode == DeleteMode.glob)
                    AddFile(new FileInfo(path), service);
                else if (deleteMode == DeleteMode.deleteDirectory)
                    service.AddItem(ReadDirectory(new DirectoryInfo(path), int.MaxValue, null, service));
                else if (deleteMode == DeleteMode.clearDirectory)
                    ReadDirectory(new DirectoryInfo(path), int.MaxValue, null, service).Items.ForEach(service.AddItem);
                else
                    foreach (var file in new DirectoryInfo(path).EnumerateFiles("*", options))
                        AddFile(file, service);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                LoggerService.LogError(ex, "Error reading " + path);
            }
        }

        private void AddFile(FileInfo file, GarbageDirectoryService service)
        {
            if (CanRecord(file.FullName, service))
                service.AddItem(new GarbageFile { Name = file.FullName, Size = file.Length });
        }

        /// <summary>
        /// With IsCheckingCanDelete set, only a file that opens for exclusive read and write now.
        /// </summary>
        private bool CanRecord(string path, GarbageDirectoryService service)
        {
            if (!service.garbageResult.IsCheckingCanDelete)
                return true;
            try
            {
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
