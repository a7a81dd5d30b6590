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
    /// Targets the Store Mail and Calendar package; the package folder name is fixed, so a
    /// different package family is not found.
    /// </summary>
    [Cleaner]
    public class WindowsMail : Base.BaseCleaner
    {
        private readonly string mainPath;
        private readonly string profile;
        private readonly FileUtility fileUtility;
        public WindowsMail()
        {
            // The profile path points at the S0 store, and every subfolder below it is treated as
            // an account folder by the wildcards used later.
            fileUtility = new FileUtility();
            //main path
            mainPath = $@"{LocalApplicationData}\Packages\microsoft.windowscommunicationsapps_8wekyb3d8bbwe";
            //profile path
            profile = $@"{LocalApplicationData}\Packages\microsoft.windowscommunicationsapps_8wekyb3d8bbwe" +
                $@"\LocalState\Files\S0";
        }

        public override string AppPath => mainPath;
        public override string AppName => "Windows Mail";
        /// <summary>
        /// Empty because this packaged app is not checked through a process name.
        /// </summary>
        public override string ProcessName => "";

        public override MenuIcon Icon => new MenuIcon()
        { Name = "WindowsMessenger", Height = 30, Width = 30};

        public override bool IsVisible => true;

        /// <summary>
        /// A method to retrieve the categories of garbage that can be cleared for the Windows mail client.
        /// </summary>
        /// <param name="garbageResult">The GarbageResult object representing the garbage results.</param>
        /// <returns>A list of GarbageCategory objects representing the categories of garbage.</returns>
        public override List<GarbageCategory> GetCategories(GarbageResult garbageResult)
        {
            return new List<GarbageCategory>()
            {
                //categories[0]
                new GarbageCategory()
                {
                    // These names are used as identifiers and must stay unique within this
                    // cleaner.
                    Name = "cache",
                    TitleName = LocService.GetString("CacheFiles"),
                    Description = LocService.GetString("MailWindowsScan"),
                    Icon = new MenuIcon()
                        { Name = "GarbageBrowserCache", Height = 30, Width = 30},
                    funcClearing = (result) => ClearCache(result)
                },
                //categories[1]
                new GarbageCategory()
                {
                    Name = "attachments",
                    TitleName = LocService.GetString("AttachmentFiles"),
                    Description = LocService.GetString("MailWindowsScan"),
                    Icon = new MenuIcon()
                        { Name = "GarbageMailApps", Height = 30, Width = 30},
                    funcClearing = (async result => await ClearAttachments(result))
                },
            };
        }

        /// <summary>
        /// A method to clear the cache for the Windows mail client.
        /// </summary>
        /// <param name="garbageResult">The garbage result.</param>
        /// <returns>The status of the cache cleaning operation.</returns>
        public async Task<GarbageDirectoryService> ClearCache(GarbageResult garbageResult)
        {
            GarbageDirectoryService garbageDirectory = new GarbageDirectoryService(garbageResult);

            try
            {
                // As in the other cleaners, files are only collected during analysis; clearing
                // uses what that pass recorded.
                if (garbageResult.IsAnalizeMode)
                {
                    // Each account's EFMData folder is emptied but kept, so the app does not lose
                    // its folder structure.
                    fileUtility.DeleteByPath(profile, @"*\EFMData", DeleteMode.clearDirectory, garbageDirectory);
                }
                return garbageDirectory;
            }
            catch (OperationCanceledException ex) // Capture operation cancellation
            {
                return garbageDirectory; // Return current results
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error clearing cache in Windows Mail");
                return null;
            }
        }

        /// <summary>
        /// A method to clear attachment files for the Windows Mail client.
        /// </summary>
        /// <param name="garbageResult">The garbage result.</param>
        /// <returns>The status of the attachments cleaning operation.</returns>
        public async Task<GarbageDirectoryService> ClearAttachments(GarbageResult garbageResult)
        {
            GarbageDirectoryService garbageDirectory = new GarbageDirectoryService(garbageResult);

            try
            {
                if (garbageResult.IsAnalizeMode)
                {
                    // Clears downloaded attachment copies for every account folder under S0; the
                    // attachments themselves remain on the mail server side.
                    fileUtility.DeleteByPath(profile, @"*\Attachments", DeleteMode.clearDirectory, garbageDirectory);
                }
                return garbageDirectory;
            }
            catch (OperationCanceledException ex) // Capture operation cancellation
            {
                return garbageDirectory; // Return current results
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error while cleaning attachment files in Windows Mail");
                return null;
            }
        }
    }
}
