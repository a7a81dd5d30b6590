/*
 * Registers a cleaner for Windows system leftovers that offers eight garbage categories, each
 * bound to a method taking the shared GarbageResult and returning a GarbageDirectoryService built
 * from it. GetCategories wires each category's funcClearing delegate to one Clear method, so
 * callers reach all the work through those delegates. Most methods act only when IsAnalizeMode is
 * set, handing fixed path patterns under local app data, ProgramData and the Windows directory to
 * one FileUtility instance together with the service. OneDrive also hands the result to
 * OneDriveUtility in clearing mode, and MUICache works on registry keys whatever the mode. On
 * cancellation each method returns the partly filled service, and on other failures null, most of
 * them logged.
 */
using RalriNia.Controller.Cleaners.Base;
using RalriNia.Controller.Cleaners.Explorer;
using RalriNia.Controller.Cleaners.Windows;
using RalriNia.Controller.Services;
using RalriNia.Controller.Utilities;
using RalriNia.Controller.Utilities.Prefetch;
using RalriNia.Model;
using RalriNia.Model.Annotation;
using RalriNia.Model.ComponentModel;
using RalriNia.Model.Enums;
using RalriNia.Model.Garbage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace RalriNia.Controller.Cleaners.ServiceGarbage
{
    [Cleaner]
    public class WindowsTrash : BaseCleaner
    {
        /// <summary>
        /// Created once in the constructor and shared by every Clear method of this instance, so
        /// all file work for one cleaner goes through the same object.
        /// </summary>
        private FileUtility fileUtility;
        /// <summary>
        /// Used only by ClearMUICache, through its winRegistry member, to reach the registry keys.
        /// </summary>
        private WindowsUtility windowsUtility;

        public WindowsTrash()
        {
            // Both helpers are built here rather than per call, so each category run reuses the
            // same utility objects.
            fileUtility = new FileUtility();
            windowsUtility = new WindowsUtility();
        }

        public override string AppPath => "";

        /// <summary>
        /// Localized through LocService, so the shown name follows the current language resources
        /// instead of being fixed text.
        /// </summary>
        public override string AppName => LocService.GetString("System");

        public override string ProcessName => "";

        public override MenuIcon Icon
        {
            get
            {
                return new MenuIcon() { Name = "ChromeIcon" };
            }
        }

        public override bool IsVisible => true;

        /// <summary>
        /// Builds a new list on each call, in a fixed order from OneDrive to Prefetch. Each entry
        /// pairs a Name key, a display title and description with an async delegate that forwards
        /// the result it receives to the matching Clear method and passes that method's return
        /// value, including null, straight back.
        /// </summary>
        public override List<GarbageCategory> GetCategories(GarbageResult garbageResult)
        {
            return new List<GarbageCategory>
            {
                new GarbageCategory() {
                    // TitleName here is a fixed literal, while the other seven categories take
                    // their titles from LocService.
                    Name = "oneDrive",
                    TitleName="One Drive",
                    Description = LocService.GetString("OneDriveScan"),
                    funcClearing = async result =>
                    {
                        return await ClearOneDrive(result);

                    }
                },
                new GarbageCategory() {
                    Name = "sysLogs",
                    TitleName = LocService.GetString("SystemLogs"),
                    Description =  LocService.GetString("SystemLogs"),
                    funcClearing = async result =>
                    {
                        return await ClearSysLogs(result);

                    }
                },
                new GarbageCategory() {
                    Name = "bagReports",
                    TitleName = LocService.GetString("BagReports"),
                    Description =  LocService.GetString("BagReports"),
                    funcClearing = async result =>
                    {
                        return await ClearBagReports(result);

                    }
                },
                new GarbageCategory() {
                    Name ="etl",
                     TitleName = LocService.GetString("EventTrackingLogs"),
                    Description =  LocService.GetString("EventTrackingLogs"),
                    funcClearing = async result =>
                    {
                        return await ClearEventTraceLogs(result);

                    }
                },
                new GarbageCategory() {
                    Name = "memDump",
                     TitleName =  LocService.GetString("MemoryDumps"),
                    Description =  LocService.GetString("MemoryDumps"),
                        funcClearing = async result =>
                    {
                        return await ClearMemDump(result);

                    }
                },
                new GarbageCategory() {
                    Name= "tempFolder",
                     TitleName = LocService.GetString("TempFiles"),
                    Description =  LocService.GetString("TempFiles"),
                    funcClearing = async result =>
                    {
                        return await ClearTempFolder(result);

                    }
                },
                new GarbageCategory() {
                    Name = "muiCache",
                     TitleName = LocService.GetString("MUICache"),
                    Description =  LocService.GetString("MUICache"),
                    funcClearing = async result =>
                    {
                        return await ClearMUICache(result);

                    }
                },
                new GarbageCategory() {
                    Name = "prefetch",
                    TitleName = LocService.GetString("PrefetchFiles"),
                    Description =  LocService.GetString("PrefetchFiles"),
                    funcClearing = async result =>
                    {
                        return await ClearPrefetch(result);

                    }
                }
            };
        }

        //Clear OneDrive
        public async Task<GarbageDirectoryService> ClearOneDrive(GarbageResult garbageResult)
        {
            
            // Built before the try block so the catch for cancellation can still return it with
            // whatever was gathered up to that point.
            var garbageDirectoryService = new GarbageDirectoryService(garbageResult);

            try
            {
                // Analysis and clearing take separate routes: analysis walks the OneDrive folder
                // through FileUtility, while clearing hands the whole result to OneDriveUtility
                // and leaves the returned service as newly built.
                if (garbageResult.IsAnalizeMode)
                {
                    // Resolves to the OneDrive folder inside the current user's profile, for
                    // example C:\Users\name\OneDrive when the profile is C:\Users\name.
                    var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "OneDrive");

                    // Skips the walk when the folder is absent, so users without OneDrive get back
                    // a service with nothing added by this method.
                    if (Directory.Exists(path))
                    {
                        fileUtility.OneDriveClearing(path, garbageDirectoryService, new OneDriveUtility());
                    }
                }
                else if(garbageResult.IsClearingMode==true)
                {
                    // In clearing mode the service built above is not passed on; ClearItems
                    // receives only the result object.
                    new OneDriveUtility().ClearItems(garbageResult);
                }

                return garbageDirectoryService;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is not treated as an error: it returns the service as it stands and
                // writes nothing to the log.
                return garbageDirectoryService;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error while cleaning One Drive files");
                // Callers must accept null here, since any other failure is logged and the service
                // is discarded.
                return null;
            }
        }

        //Clear Bag Reports
        public async Task<GarbageDirectoryService> ClearBagReports(GarbageResult garbageResult)
        {
            // Sets the flag on the shared result before the service is built from it; OneDrive and
            // MUICache leave the flag as they found it.
            garbageResult.IsCheckingCanDelete = true;

            var garbageDirectoryService = new GarbageDirectoryService(garbageResult);

            try
            {
                if (garbageResult.IsAnalizeMode)
                {
                    // Four calls cover the ReportArchive and ReportQueue folders under both local
                    // app data and ProgramData, each with a trailing wildcard and clearDirectory
                    // mode. Outside analyze mode none of them run, and the service comes back with
                    // nothing added.
                    fileUtility.DeleteByPath(LocalApplicationData, @"Microsoft\Windows\WER\ReportArchive\*", DeleteMode.clearDirectory, garbageDirectoryService);
                    fileUtility.DeleteByPath(LocalApplicationData, @"Microsoft\Windows\WER\ReportQueue\*", DeleteMode.clearDirectory, garbageDirectoryService);
                    fileUtility.DeleteByPath(ProgramData, @"Microsoft\Windows\WER\ReportArchive\*", DeleteMode.clearDirectory, garbageDirectoryService);
                    fileUtility.DeleteByPath(ProgramData, @"Microsoft\Windows\WER\ReportQueue\*", DeleteMode.clearDirectory, garbageDirectoryService);
                }

                return garbageDirectoryService;
            }
            catch (OperationCanceledException)
            {
                return garbageDirectoryService;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing Bag Reports");
                return null;
            }
        }

        //Clear Event Trace Logs
        public async Task<GarbageDirectoryService> ClearEventTraceLogs(GarbageResult garbageResult)
        {
            garbageResult.IsCheckingCanDelete = true;

            var garbageDirectoryService = new GarbageDirectoryService(garbageResult);

            try
            {
                if (garbageResult.IsAnalizeMode)
                {
                    // Glob mode with patterns ending in .etl, so only event trace files in these
                    // folders are handed on, such as every .etl one level below Logs under the
                    // Windows directory.
                    fileUtility.DeleteByPath(WinDir, @"Logs\*\*.etl", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(ProgramData, @"USOShared\Logs\User\*.etl", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"system32\LogFiles\AIT\AitEventLog.etl.???", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"system32\LogFiles\WMI\Terminal*.etl", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"system32\LogFiles\WMI\RTBackup\EtwRT.*etl", DeleteMode.glob, garbageDirectoryService);
                }

                return garbageDirectoryService;
            }
            catch (OperationCanceledException)
            {
                return garbageDirectoryService;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing Event Trace Logs");
                return null;
            }
        }

        //Clear System Logs
        public async Task<GarbageDirectoryService> ClearSysLogs(GarbageResult garbageResult)
        {
            garbageResult.IsCheckingCanDelete = true;

            var garbageDirectoryService = new GarbageDirectoryService(garbageResult);

            try
            {
                if (garbageResult.IsAnalizeMode)
                {
                    // Mixes deleteFile entries for single named files with glob entries for
                    // wildcard patterns. Each call gets the same service, so all matches from
                    // every root end up in the one object this method returns.
                    fileUtility.DeleteByPath(LocalApplicationData, @"Microsoft\Internet Explorer\brndlog.bak", DeleteMode.deleteFile, garbageDirectoryService);
                    fileUtility.DeleteByPath(LocalApplicationData, @"Microsoft\Internet Explorer\brndlog.txt", DeleteMode.deleteFile, garbageDirectoryService);
                    fileUtility.DeleteByPath(LocalApplicationData, @"Microsoft\CLR_*\*.log", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(ProgramData, @"Microsoft\Internet Explorer\brndlog.bak", DeleteMode.deleteFile, garbageDirectoryService);
                    fileUtility.DeleteByPath(ProgramData, @"Microsoft\Internet Explorer\brndlog.txt", DeleteMode.deleteFile, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"*.log", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"Debug\*.log", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"security\logs\*.log", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"security\logs\*.old", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"Logs\*\*.log", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"ServiceProfiles\LocalService\AppData\Local\Temp\*.log", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"ServiceProfiles\NetworkService\AppData\Local\Temp\*.log", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"Microsoft.NET\Framework*\*\*.log", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"Panther\*.log", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"SoftwareDistribution\*.log", DeleteMode.glob, garbageDirectoryService);
                    // Unlike the Bag Reports calls, this clearDirectory path names the folder
                    // itself with no trailing wildcard.
                    fileUtility.DeleteByPath(WinDir, @"SoftwareDistribution\DataStore\Logs", DeleteMode.clearDirectory, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"imsins.BAK", DeleteMode.deleteFile, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"OEWABLog.txt", DeleteMode.deleteFile, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"SchedLgU.txt", DeleteMode.deleteFile, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"ntbtlog.txt", DeleteMode.deleteFile, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"setuplog.txt", DeleteMode.deleteFile, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"REGLOCS.OLD", DeleteMode.deleteFile, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"Debug\Setup\UpdSh.log", DeleteMode.deleteFile, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"Debug\UserMode\*.log", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"Debug\UserMode\ChkAcc.bak", DeleteMode.deleteFile, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"Debug\UserMode\userenv.bak", DeleteMode.deleteFile, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"pchealth\helpctr\Logs\hcupdate.log", DeleteMode.deleteFile, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"system32\TZLog.log", DeleteMode.deleteFile, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"system32\config\systemprofile\Application Data\Microsoft\Internet Explorer\brndlog.bak", DeleteMode.deleteFile, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"system32\config\systemprofile\Application Data\Microsoft\Internet Explorer\brndlog.txt", DeleteMode.deleteFile, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"system32\LogFiles\Firewall\pfirewall.log*", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"system32\LogFiles\Scm\SCM.EVM*", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"system32\wbem\Logs\*.lo_", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"system32\\wbem\\Logs\\*.log", DeleteMode.glob, garbageDirectoryService);
                }

                return garbageDirectoryService;
            }
            catch (OperationCanceledException)
            {
                return garbageDirectoryService;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing System Logs");
                return null;
            }
        }

        //Clear Memory Dump
        public async Task<GarbageDirectoryService> ClearMemDump(GarbageResult garbageResult)
        {
            garbageResult.IsCheckingCanDelete = true;

            var garbageDirectoryService = new GarbageDirectoryService(garbageResult);

            try
            {
                if (garbageResult.IsAnalizeMode)
                {
                    // Covers user crash dumps, the single memory.dmp in the Windows directory, and
                    // every .dmp in the Minidump folder.
                    fileUtility.DeleteByPath(LocalApplicationData, @"CrashDumps\*.dmp", DeleteMode.glob, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"memory.dmp", DeleteMode.deleteFile, garbageDirectoryService);
                    fileUtility.DeleteByPath(WinDir, @"Minidump\*.dmp", DeleteMode.glob, garbageDirectoryService);
                }

                return garbageDirectoryService;
            }
            catch (OperationCanceledException)
            {
                return garbageDirectoryService;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing Memory Dumps");
                return null;
            }
        }

        //Clear Temp Folder 
        public async Task<GarbageDirectoryService> ClearTempFolder(GarbageResult garbageResult)
        {
            garbageResult.IsCheckingCanDelete = true;

            var garbageDirectoryService = new GarbageDirectoryService(garbageResult);

            try
            {
                if (garbageResult.IsAnalizeMode)
                {
                    // Reads TEMP from both the machine-level and user-level environment settings,
                    // so the system temp folder and the user temp folder each get one pass into
                    // the same service.
                    fileUtility.ClearTempFolder(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.Machine), garbageDirectoryService);
                    fileUtility.ClearTempFolder(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User), garbageDirectoryService);
                }

                return garbageDirectoryService;
            }
            catch (OperationCanceledException)
            {
                return garbageDirectoryService;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing Temp folders");
                return null;
            }
        }

        //Clear MUICache 
        public async Task<GarbageDirectoryService> ClearMUICache(GarbageResult garbageResult)
        {
            var garbageDirectoryService = new GarbageDirectoryService(garbageResult);

            try
            {
                 // Works on two MUICache keys under HKEY_CURRENT_USER and does not check
                 // IsAnalizeMode, so both calls run on every pass through this method.
                 windowsUtility.winRegistry.WinRegistryDelete(Microsoft.Win32.Registry.CurrentUser,
                     garbageDirectoryService, @"Software\Microsoft\Windows\ShellNoRoam\MUICache", "");

                windowsUtility.winRegistry.WinRegistryDelete(Microsoft.Win32.Registry.CurrentUser,
                    garbageDirectoryService, @"Software\Classes\Local Settings\Software\Microsoft\Windows\Shell\MuiCache", "");

                return garbageDirectoryService;
            }
            catch (OperationCanceledException)
            {
                return garbageDirectoryService;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error while cleaning MUICache folders");
                return null;
            }
        }

        //Clear Prefetch
        public async Task<GarbageDirectoryService> ClearPrefetch(GarbageResult garbageResult)
        {
            garbageResult.IsCheckingCanDelete = true;

            var garbageDirectoryService = new GarbageDirectoryService(garbageResult);

            try
            {
                if (garbageResult.IsAnalizeMode)
                {
                    // The Prefetch folder sits directly under the Windows directory, for example
                    // C:\Windows\Prefetch.
                    string path = Path.Combine(WinDir, "Prefetch");

                    // Age limit in days: only prefetch files whose parsed time is older than this
                    // many days before now are handed to DeleteFile.
                    int days = 30;

                    var prefetchParser = new PrefetchParser();

                    // Keeps only names ending in .pf; string.EndsWith with no comparison argument
                    // is case-sensitive, so a name ending in .PF is left out.
                    var files = Directory.GetFiles(path).Where(x => x.EndsWith(".pf")).ToList();

                    foreach (var file in files)
                    {
                        try
                        {
                            // Checked once per file, so a cancel request stops the loop before the
                            // next file is parsed.
                            AsyncHelper.ThrowIfCancellationRequested();


                            // Open returns a nullable time; files for which it yields null are
                            // skipped without being counted.
                            var created = prefetchParser.Open(file);
                            if (created != null)
                            {
                                // Worked case with days set to 30: a file whose time is 31 days
                                // old falls before DateTime.Now.AddDays(-30) and is handed on,
                                // while one 29 days old is kept.
                                if (created.Value < DateTime.Now.AddDays(-days))
                                {
                                    fileUtility.DeleteFile(file, garbageDirectoryService);
                                }
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Rethrown so the outer handler returns the partly filled service
                            // instead of this loop moving on to the next file.
                            throw;
                        }
                        catch (UnauthorizedAccessException)
                        {
                            // Skip inaccessible files
                        }
                        catch (IOException)
                        {
                            // Skip files that can't be accessed due to I/O issues
                        }
                        catch (Exception ex)
                        {
                            // Other per-file errors are logged with the file path appended and the
                            // loop continues, so one bad file does not stop the rest.
                            LoggerService.LogError(ex, "Error clearing prefetch file" + file);
                        }
                    }
                }

                return garbageDirectoryService;
            }
            catch (OperationCanceledException)
            {
                return garbageDirectoryService;
            }
            catch (UnauthorizedAccessException)
            {
                // Reached when the folder listing itself fails, for example when Prefetch cannot
                // be read; a missing folder raises DirectoryNotFoundException, an IOException, and
                // also ends in null, both without a log entry.
                return null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing Prefetch files");
                return null;
            }
        }
    }
}
