/*
 * Cleans Yandex Browser user data: the constructor fixes the User Data root and lists its profile
 * folders once through GetProfiles. GetCategories offers cache, history and cookies. Each is bound
 * to a method that creates a GarbageDirectoryService for the current GarbageResult and passes it
 * to FileUtility for every target. Every DeleteByPath call sits inside an IsAnalizeMode check,
 * while the ClearJsonByKey calls run in every mode. The History and Favicons databases go through
 * the Chromium helpers only in clearing mode. Each method returns its service, or null after
 * logging an unexpected error.
 */
using RalriNia.Model;
using RalriNia.Model.Annotation;
using RalriNia.Model.ComponentModel;
using RalriNia.Model.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalriNia.Model.Garbage;
using System.IO;
using System.Linq;
using System.Windows;
using RalriNia.Controller.Services;
using RalriNia.Controller.Utilities.Prefetch;
using RalriNia.Controller.Utilities;

namespace RalriNia.Controller.Cleaners.Browsers
{
	[Cleaner()]
	public class YandexBrowser : Chromium
	{
		/// <summary>
		/// This is the User Data root and also AppPath, so IsInstalled reports the browser present
		/// when this folder exists.
		/// </summary>
		private readonly string mainPath;

		private readonly string profile;

		/// <summary>
		/// Filled once in the constructor, so profile folders created later are not seen by this
		/// instance.
		/// </summary>
		private readonly List<string> lstProfiles = new List<string>();

		private readonly FileUtility fileUtility;

		public YandexBrowser()
		{
			fileUtility = new FileUtility();

			// With LocalApplicationData at %LOCALAPPDATA%, this yields
			// %LOCALAPPDATA%\Yandex\YandexBrowser\User Data. An empty folder path would instead
			// leave a path that starts with a backslash.
			mainPath = string.Join(@"\", new string[] { LocalApplicationData, @"Yandex\YandexBrowser\User Data" });
			profile = string.Join(@"\", new string[] { LocalApplicationData, @"Yandex\YandexBrowser\User Data\Default" });

			lstProfiles = GetProfiles(mainPath);
		}
		public override string AppPath => mainPath;
		public override string AppName => "Yandex Browser";
		/// <summary>
		/// IsRunning matches any process named browser, not only this browser's.
		/// </summary>
		public override string ProcessName => "browser";
		public override MenuIcon Icon => new MenuIcon() { Name = "YandexIcon", Width = 30, Height = 30 };
		public override bool IsVisible => true;


		/// <summary>
		/// Builds fresh GarbageCategory objects on every call, so the Parent and GarbageDirectory
		/// that ExecutorCategoryFuncs sets never carry over between runs. The list order sets the
		/// order of execution. All three categories share one Description text, so the scanning
		/// page shows the same label for each.
		/// </summary>
		public override List<GarbageCategory> GetCategories(GarbageResult garbageResult)
		{
			return new List<GarbageCategory>
			{
				// Cache
				new GarbageCategory
				{
					// ConditionalExecutor's error log uses Name when this category's delegate
					// throws.
					Name = "cache",
					TitleName = LocService.GetString("CacheFiles"),
					Description = LocService.GetString("BrowserYandexScaning"),
					Icon = new MenuIcon { Name = "GarbageBrowserCache", Height = 30, Width = 30},
					funcClearing = result =>  ClearCache(result)
				},

				// History
				new GarbageCategory
				{
					Name = "history",
					TitleName = LocService.GetString("BrowserHistory"),
					Description = LocService.GetString("BrowserYandexScaning"),
					Icon = new MenuIcon { Name = "GarbageBrowserHistory", Height = 30, Width = 30 },
					funcClearing = result =>  ClearHistory(result)
				},

				// Cookies
				new GarbageCategory
				{
					Name = "cookies",
					TitleName = LocService.GetString("CookieFiles"),
					Description = LocService.GetString("BrowserYandexScaning"),
					Icon = new MenuIcon { Name = "GarbageBrowserCookie", Height = 30, Width = 30 },
					funcClearing = result =>  ClearCookies(result)
				}
			};
		}


		/// <summary>
		/// Contains no await, so the whole scan runs synchronously before the returned task
		/// completes. Profile folders are handled first, then items at the User Data root.
		/// </summary>
		public async Task<GarbageDirectoryService> ClearCache(GarbageResult garbageResult)
		{
			var garbageDirectoryService = new GarbageDirectoryService(garbageResult);

			try
			{
				foreach (var item in lstProfiles)
				{
					if (garbageResult.IsAnalizeMode)
					{
						fileUtility.DeleteByPath(item, "Network Persistent State", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "File System", DeleteMode.clearDirectory, garbageDirectoryService);

						fileUtility.DeleteByPath(item, @"Pepper Data\Shockwave Flash\CacheWritableAdobeRoot", DeleteMode.clearDirectory, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Service Worker", DeleteMode.clearDirectory, garbageDirectoryService);

						fileUtility.DeleteByPath(item, @"Storage\ext\*\*def\GPUCache", DeleteMode.clearDirectory, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "GPUCache", DeleteMode.clearFilesInDir, garbageDirectoryService);

						fileUtility.DeleteByPath(item, @"Application Cache", DeleteMode.clearDirectory, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Cache", DeleteMode.clearFilesInDir, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Code Cache", DeleteMode.clearFilesInDir, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Media Cache", DeleteMode.clearFilesInDir, garbageDirectoryService);
					}

					// These JSON clears run for each profile's Preferences file in every mode,
					// unlike the DeleteByPath calls above.
					fileUtility.ClearJsonByKey(item, @"Preferences", @"dns_prefetching\host_referral_list", garbageDirectoryService);
					fileUtility.ClearJsonByKey(item, @"Preferences", @"dns_prefetching\startup_list", garbageDirectoryService);
					fileUtility.ClearJsonByKey(item, @"Preferences", @"net\http_server_properties\servers", garbageDirectoryService);
				}

				// Root-level items are handled once, after all profiles.
				if (garbageResult.IsAnalizeMode)
				{
					fileUtility.DeleteByPath(mainPath, "Safe Browsing Channel IDs-journal", DeleteMode.deleteFile, garbageDirectoryService);
					fileUtility.DeleteByPath(mainPath, "ShaderCache", DeleteMode.clearDirectory, garbageDirectoryService);
					// Uses glob mode with a wildcard name, unlike the fixed names above.
					fileUtility.DeleteByPath(mainPath, "B*.tmp", DeleteMode.glob, garbageDirectoryService);
				}

				fileUtility.ClearJsonByKey(mainPath, @"Local State", @"HostReferralList", garbageDirectoryService);
				fileUtility.ClearJsonByKey(mainPath, @"Local State", @"StartupDNSPrefetchList", garbageDirectoryService);

				return garbageDirectoryService;
			}
			catch (OperationCanceledException)
			{
				return garbageDirectoryService;
			}
			catch (Exception ex)
			{
				LoggerService.LogError(ex, "Error clearing cache in Yandex browser");
				return null;
			}
		}

		/// <summary>
		/// Every target here is inside the IsAnalizeMode check, so in any other mode the service
		/// comes back exactly as constructed.
		/// </summary>
		public async Task<GarbageDirectoryService> ClearCookies(GarbageResult garbageResult)
		{
			var garbageDirectoryService = new GarbageDirectoryService(garbageResult);
			try
			{
				if (garbageResult.IsAnalizeMode)
				{
					foreach (var item in lstProfiles)
					{
						fileUtility.DeleteByPath(item, "Cookies", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Cookies-journal", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Extension Cookies", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Extension Cookies-journal", DeleteMode.deleteFile, garbageDirectoryService);
						// Cookie files are listed both in the profile root and in its Network
						// subfolder, so either layout is covered.
						fileUtility.DeleteByPath(item, @"Network\Cookies", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, @"Network\Cookies-journal", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "IndexedDB", DeleteMode.clearDirectory, garbageDirectoryService);
						fileUtility.DeleteByPath(item, @"Pepper Data\Shockwave Flash\WritableRoot", DeleteMode.clearDirectory, garbageDirectoryService);
					}
				}

				return garbageDirectoryService;
			}
			catch (OperationCanceledException)
			{
				return garbageDirectoryService;
			}
			catch (Exception ex)
			{
				LoggerService.LogError(ex, "Error clearing cookies in Yandex browser");
				return null;
			}
		}

		/// <summary>
		/// In clearing mode the History and Favicons databases go to the Chromium helpers. These do
		/// not receive the service, so their work is not recorded in it.
		/// </summary>
		public async Task<GarbageDirectoryService> ClearHistory(GarbageResult garbageResult)
		{
			var garbageDirectoryService = new GarbageDirectoryService(garbageResult);

			try
			{
				foreach (var item in lstProfiles)
				{
					if (garbageResult.IsClearingMode)
					{
						ClearChromeHistory(item, "History");
						ClearChromeFavicons(item, "Favicons");
					}

					if (garbageResult.IsAnalizeMode)
					{
						fileUtility.DeleteByPath(item, "Archived History", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Archived History-journal", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "DownloadMetadata", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "History-journal", DeleteMode.deleteFile, garbageDirectoryService);
						// Each ? matches one character, so this picks names with four characters,
						// a dash and two more characters after "History Index".
						fileUtility.DeleteByPath(item, "History Index ????-??", DeleteMode.glob, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "History Index ????-??-journal", DeleteMode.glob, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "History Provider Cache", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Network Action Predictor", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Network Action Predictor-journal", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Origin Bound Certs-journal", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Shortcuts", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Shortcuts-journal", DeleteMode.deleteFile, garbageDirectoryService);
						// Thumbnails is passed once as a file and once as a folder, so whichever
						// form exists is caught.
						fileUtility.DeleteByPath(item, "Thumbnails", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Thumbnails", DeleteMode.clearFilesInDir, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Thumbnails-journal", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Top Sites", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Top Sites-journal", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Visited Links", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "QuotaManager", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "QuotaManager-journal", DeleteMode.deleteFile, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "Session Storage", DeleteMode.clearFilesInDir, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "JumpListIconsMostVisited", DeleteMode.clearFilesInDir, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "JumpListIconsOld", DeleteMode.clearFilesInDir, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "JumpListIconsRecentClosed", DeleteMode.clearFilesInDir, garbageDirectoryService);
						fileUtility.DeleteByPath(item, "JumpListIcons", DeleteMode.clearFilesInDir, garbageDirectoryService);
					}

					// The savefile key is cleared in every mode.
					fileUtility.ClearJsonByKey(item, @"Preferences", @"savefile", garbageDirectoryService);
				}

				if (garbageResult.IsAnalizeMode)
				{
					fileUtility.DeleteByPath(mainPath, "chrome_shutdown_ms.txt", DeleteMode.deleteFile, garbageDirectoryService);
					fileUtility.DeleteByPath(mainPath, "Safe Browsing Cookies-journal", DeleteMode.deleteFile, garbageDirectoryService);
				}

				return garbageDirectoryService;
			}
			catch (OperationCanceledException)
			{
				return garbageDirectoryService;
			}
			catch (Exception ex)
			{
				LoggerService.LogError(ex, "Error clearing search and download history files in Yandex browser");
				return null;
			}
		}
	}
}
