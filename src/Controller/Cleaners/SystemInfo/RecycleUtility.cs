/*
 * Lists the Recycle Bin's contents for a scan and later deletes the checked ones, through the
 * Shell.Application COM object and shell32 calls. In analysis mode ClearRecycle hands the service
 * to GetRecycleItems. That method walks the bin and adds one GarbageFile or GarbageDirectory per
 * entry, with Name set to the entry's path inside the bin and a size worked out from disk.
 * DeleteItems runs afterwards, off the UI thread. It finds checked entries by comparing those Name
 * values with the bin's current paths, so both steps must use the same path.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using Shell32;

using RalriNia.Controller.Utilities.Prefetch;
using RalriNia.Controller.Services;
using RalriNia.Model;
using RalriNia.Model.Garbage;
using RalriNia.View.Pages;
using RalriNia.Controller.Utilities;

namespace RalriNia.Controller.Cleaners.SystemInfo
{
    public class RecycleUtility
    {
        #region Recycle Bin

        /// <summary>
        /// A null pszRootPath empties the bin on every drive. The flags DeleteItems passes suppress
        /// the confirmation dialog, the progress window and the sound.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "SHEmptyRecycleBin")]
        static extern int SHEmptyRecycleBin(IntPtr hwnd, string pszRootPath, RecycleFlags dwFlags);
        [Flags]
        enum RecycleFlags : uint { SHERB_NOCONFIRMATION = 0x00000001, SHERB_NOPROGRESSUI = 0x00000002, SHERB_NOSOUND = 0x00000004 }

        /// <summary>
        /// With CharSet.Unicode the runtime binds the wide-character entry point, so the string
        /// fields of the struct below must marshal as Unicode too.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "SHFileOperation")]
        static extern int SHFileOperation([In] ref SHFILEOPSTRUCT lpFileOp);
        /// <summary>
        /// DeleteItems sets FO_DELETE with only the no-confirmation and silent flags, so entries
        /// are removed for good and no dialog appears.
        /// </summary>
        const uint FO_DELETE = 3;
        const ushort FOF_NOCONFIRMATION = 16;
        const ushort FOF_SILENT = 4;
        const ushort FOF_ALLOWUNDO = 64;
        /// <summary>
        /// Sequential layout keeps the fields in the order the native structure expects. fFlags is
        /// a 16-bit value, and the bool marshals as a 4-byte Win32 BOOL by default.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public uint wFunc;
            public string pFrom;
            public string pTo;
            public ushort fFlags;
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }
        #endregion Recycle Bin
        /// <summary>
        /// Shows scan progress as a path under a Recycle Bin heading. For example, an entry named
        /// report.docx appears as Корзина\report.docx.
        /// </summary>
        private void UpdateLabel(string path)
        {
            PageScaning.UpdatePathScanning(Path.Combine("Корзина", path));
        }      

        /// <summary>
        /// Fills the service only in analysis mode; in any other mode the service comes back
        /// unchanged. GetRecycleItems catches its own errors, so the null result here comes only
        /// from a failure outside it, such as a missing garbageResult.
        /// </summary>
        public GarbageDirectoryService ClearRecycle(GarbageDirectoryService garbageCategoryDirectoryService)
        {
            try
            {
                if (garbageCategoryDirectoryService.garbageResult.IsAnalizeMode)
                {
                    GetRecycleItems(garbageCategoryDirectoryService);
                }
                return garbageCategoryDirectoryService;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing Recycle Bin folder");
                
                return null;
            }
        }

        /// <summary>
        /// Runs the COM work on a thread-pool task and sends each progress-bar change back through
        /// the dispatcher, because the bar belongs to the UI thread. Any exception is logged and
        /// swallowed, so the returned task completes normally even when nothing was deleted.
        /// </summary>
        public async Task DeleteItems(GarbageResult garbageResult)
        {
            try
            {
                await Task.Run(() =>
                {

                    dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("Shell.Application")); // Инициализация объекта Shell
                    Shell32.Folder recycleBin = shell.NameSpace(10); // Получение папки корзины (CSIDL_BITBUCKET)

                    int countTotal = recycleBin.Items().Count;

                    // Every item counts as selected only when the checked items are exactly the
                    // bin's items, by their paths in the bin; then the whole bin is emptied in one
                    // call instead of item by item.
                    var checkedPaths = garbageResult.garbageItems.Where(x => x.IsChecked == true).Select(x => x.Name).ToList();
                    // For example, a bin with 3 entries and 3 checked names, each equal to one
                    // entry's path, gives isAll true. With one of the 3 unchecked, the count is 2,
                    // not 3, and the per-item loop runs instead.
                    bool isAll = countTotal == checkedPaths.Count && recycleBin.Items().Cast<Shell32.FolderItem>().All(item => checkedPaths.Contains(item.Path));

                    if (isAll)
                    {
                        SHEmptyRecycleBin(IntPtr.Zero, null, RecycleFlags.SHERB_NOCONFIRMATION | RecycleFlags.SHERB_NOPROGRESSUI | RecycleFlags.SHERB_NOSOUND);
                        // Adds one step for each item in garbageItems in a single update, rather
                        // than one update per deleted entry.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            garbageResult.progressBar.Value += garbageResult.countOnePercent * garbageResult.garbageItems.Count();
                        });

                        // Leaves only the Task.Run lambda, not DeleteItems. Nothing follows the
                        // await, so the method ends as well.
                        return;
                    }
                    else
                    {
                        foreach (Shell32.FolderItem item in recycleBin.Items())
                        {
                            // Items are matched by their path in the bin, so of two bin entries with
                            // the same name only the checked one is deleted.
                            if (garbageResult.garbageItems.Where(x => x.IsChecked == true && string.Equals(item.Path, x.Name)).FirstOrDefault() != null)
                            {
                                // pFrom is a list of paths closed by an extra null, so the
                                // trailing nulls mark the end of a one-path list. hwnd and pTo
                                // stay zero and null, since a delete needs no target.
                                SHFILEOPSTRUCT fileOp = new SHFILEOPSTRUCT
                                {
                                    wFunc = FO_DELETE,
                                    pFrom = $"{item.Path}\0\0",
                                    fFlags = FOF_NOCONFIRMATION | FOF_SILENT
                                };
                                SHFileOperation(ref fileOp);
                                // Progress advances after each call whatever the call returns.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    garbageResult.progressBar.Value += garbageResult.countOnePercent;
                                });
                            }
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error deleting items in Recycle Bin");
            }
        }



        #region Clearing

        /// <summary>
        /// Each entry gets a model whose Name is its path in the bin, which DeleteItems later
        /// matches, and whose TitleName is the display name shown to the user.
        /// </summary>
        private void GetRecycleItems(GarbageDirectoryService garbageCategoryDirectoryService)
        {
            try
            {

                dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("Shell.Application")); // Инициализация объекта Shell
                Shell32.Folder recycleBin = shell.NameSpace(10); // Получение папки корзины (CSIDL_BITBUCKET)

                // If the shell returns no folder, the scan ends with nothing added.
                if (recycleBin == null)
                    return;

                foreach (Shell32.FolderItem item in recycleBin.Items())
                {
                    UpdateLabel(item.Name);
                    // Runs once per entry, after the label update. If it throws
                    // OperationCanceledException, the catch below ends the scan without logging,
                    // and entries added so far stay in the service.
                    AsyncHelper.ThrowIfCancellationRequested();
                    // Link entries take their size from the shell's own Size value and are never
                    // read on disk.
                    if (item.IsLink)
                    {
                        GarbageFile garbageItem = new GarbageFile();
                        garbageItem.Name = item.Path;
                        garbageItem.TitleName = item.Name;
                        garbageItem.Size = item.Size;
                        garbageItem.Parent = garbageCategoryDirectoryService.GetModel();
                        garbageCategoryDirectoryService.AddItem(garbageItem);
                        continue;
                    }
                    else
                    {
                        // The entry is not a link here, so GetItemPath returns item.Path, the
                        // entry's location inside the bin.
                        string path = GetItemPath(item);

                        // File.GetAttributes throws for a path that no longer exists. That
                        // exception reaches the general catch below, which logs it and ends the
                        // whole scan, keeping entries added earlier.
                        if (IsFile(path))
                        {
                            GarbageFile garbageItem = new GarbageFile();
                            garbageItem.Name = item.Path;
                            garbageItem.TitleName = item.Name;
                            garbageItem.Size = GetFileSizeFromPath(path);
                            garbageItem.Parent = garbageCategoryDirectoryService.GetModel();
                            garbageCategoryDirectoryService.AddItem(garbageItem);
                        }
                        else if (IsFolder(path))
                        {
                            GarbageDirectory garbageItem = new GarbageDirectory();
                            garbageItem.Name = item.Path;
                            garbageItem.TitleName = item.Name;
                            garbageItem.Size = GetFolderSizeFromPath(path);
                            garbageItem.Parent = garbageCategoryDirectoryService.GetModel();
                            garbageCategoryDirectoryService.AddItem(garbageItem);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {

            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error reading items in Recycle Bin");
            }
        }

        private void FillGarbageDirectoryService(GarbageDirectoryService garbageCategoryDirectoryService, GarbageFile garbageItem)
        {
            GarbageFile newItem = new GarbageFile();
            newItem.Name = garbageItem.Name;
            newItem.Size = garbageItem.Size;
            garbageCategoryDirectoryService.AddItem(newItem);
        }

        #endregion Clearing

        #region Info
        /// <summary>
        /// These helpers wrap any failure in a plain Exception that carries the same message.
        /// </summary>
        private bool IsFile(string path)
        {
            try
            {
                // Проверяем, является ли элемент корзины файлом
                FileAttributes attributes = System.IO.File.GetAttributes(path);
                return !attributes.HasFlag(FileAttributes.Directory);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        private static bool IsFolder(string path)
        {
            try
            {
                FileAttributes attributes = System.IO.File.GetAttributes(path);
                return attributes.HasFlag(FileAttributes.Directory);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
               
        /// <summary>
        /// Returns the length of a single file in bytes; a missing file makes it throw.
        /// </summary>
        private long GetFileSizeFromPath(string path)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(path);
                return fileInfo.Length;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// AttributesToSkip = 0 also counts hidden and system files, which the default options
        /// leave out. For example, a folder holding a 10-byte file and a 5-byte hidden file sums to
        /// 15.
        /// </summary>
        private long GetFolderSizeFromPath(string folderPath)
        {
            try
            {
                long folderSize = 0;
                DirectoryInfo dirInfo = new DirectoryInfo(folderPath);

                // Unreadable subfolders are skipped, so one denied folder leaves out only its own
                // files.
                foreach (FileInfo fileInfo in dirInfo.EnumerateFiles("*", new EnumerationOptions { RecurseSubdirectories = true, AttributesToSkip = 0 }))
                {
                    folderSize += fileInfo.Length;
                }
                return folderSize;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// For a link, returns the shortcut's target path instead of the link's own location.
        /// </summary>
        private string GetItemPath(Shell32.FolderItem item)
        {
            try
            {
                if (item.IsLink)
                {
                    Shell32.ShellLinkObject link = (Shell32.ShellLinkObject)item.GetLink;
                    return link.Path;
                }
                else
                    return item.Path;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        #endregion Info
    }
}
