using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalriNia.Controller.Services;
using RalriNia.Controller.Utilities;
using RalriNia.Model;
using RalriNia.Model.Annotation;
using RalriNia.Model.ComponentModel;
using RalriNia.Model.Enums;
using RalriNia.Model.Garbage;
using static RalriNia.Controller.Services.LoggerService;

namespace RalriNia.Controller.Cleaners.Browsers
{
	/// <summary>
	/// Chrome cleaner. It works per profile from the list built at construction, and some items sit
	/// in the User Data root.
	/// </summary>
	[Cleaner]
	public class GoogleChrome : Chromium
	{
		private readonly string mainPath;
		private readonly string profileDefault;
		private readonly FileUtility fileUtility;
		private readonly List<string> lstProfiles = new List<string>();

		public GoogleChrome() : base()
		{
			fileUtility = new FileUtility();
			mainPath = string.Join("\\", LocalApplicationData, "Google\\Chrome\\User Data");
			profileDefault = string.Join("\\", LocalApplicationData, "Google\\Chrome\\User Data\\Default");
			// Profiles are read once here, so profiles created after construction are not cleaned
			// by this instance.
			lstProfiles = GetProfiles(mainPath);
		}

		public override string AppPath => mainPath;

		public override string AppName => "Google Chrome";

		public override string ProcessName => "chrome";

		public override MenuIcon Icon => new()
		{ Name = "ChromeIcon", Width = 30, Height = 30 };

		public override bool IsVisible => true;

		#region Методы

		public override List<GarbageCategory> GetCategories(GarbageResult garbageResult)
		{
			return new List<GarbageCategory>
			{
				// Кэшированные файлы Google Chrome
				new GarbageCategory
				{
					Name = "cache",
					TitleName = LocService.GetString("CacheFiles"),
					Description = LocService.GetString("BrowserChromeScaning"),
					Icon = new MenuIcon { Name = "GarbageBrowserCache", Height = 30, Width = 30 },
					funcClearing = (result) => ClearCache(result)
				},

				// История Google Chrome (история посещений, строка поиска и истории загрузок)
				new GarbageCategory
				{
					Name = "history",
					TitleName = LocService.GetString("BrowserHistory"),
					Description = LocService.GetString("BrowserChromeScaning"),
					Icon = new MenuIcon { Name = "GarbageBrowserHistory", Height = 30, Width = 30 },
					funcClearing = (result) => ClearHistory(result)
				},

				// Файлы cookie Google Chrome 
				new GarbageCategory
				{
					Name = "cookies",
					TitleName = LocService.GetString("CookieFiles"),
					Description = LocService.GetString("BrowserChromeScaning"),
					Icon = new MenuIcon { Name = "GarbageBrowserCookie", Height = 30, Width = 30 },
					funcClearing = (result) => ClearCookies(result)
				},
			};
		}
		#endregion

		#region Cache

		/// <summary>
		/// Удаление кэшированных файлов Google Chrome
		/// </summary>
		/// <param name="garbageResult"></param>
		/// <returns></returns>
		public async Task<GarbageDirectoryService> ClearCache(GarbageResult garbageResult)
		{
			var garbageResultService = new GarbageDirectoryService(garbageResult);

			try
			{
				// File deletion for each profile runs only in analysis mode. The JSON key clearing
				// below runs in every mode.
				foreach (string profile in lstProfiles)
				{
					if (garbageResult.IsAnalizeMode)
					{
						fileUtility.DeleteByPath(profile, "Network Persistent State", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, "File System", DeleteMode.clearDirectory, garbageResultService);

						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Pepper Data \ Shockwave Flash \ CacheWritableAdobeRoot
						fileUtility.DeleteByPath(profile, @"Pepper Data\Shockwave Flash\CacheWritableAdobeRoot", DeleteMode.clearDirectory, garbageResultService);

						fileUtility.DeleteByPath(profile, "Service Worker", DeleteMode.clearDirectory, garbageResultService);

						//%LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Storage \ ext \ * \ * def \ GPUCache
						fileUtility.DeleteByPath(profile, @"Storage\ext\*\*def\GPUCache", DeleteMode.clearDirectory, garbageResultService);

						// "GPUCache" here is relative to the profile, unlike the Storage\ext
						// pattern above, which reaches extension GPU caches.
						fileUtility.DeleteByPath(profile, @"GPUCache", DeleteMode.clearFilesInDir, garbageResultService);
						fileUtility.DeleteByPath(profile, @"Application Cache", DeleteMode.clearDirectory, garbageResultService);
						fileUtility.DeleteByPath(profile, @"Cache", DeleteMode.clearFilesInDir, garbageResultService);
						fileUtility.DeleteByPath(profile, @"Code Cache", DeleteMode.clearFilesInDir, garbageResultService);
						fileUtility.DeleteByPath(profile, @"Media Cache", DeleteMode.clearFilesInDir, garbageResultService);
					}

					// Keys in Preferences are written as backslash-separated paths to nested JSON
					// objects.
					fileUtility.ClearJsonByKey(profile, "Preferences", @"dns_prefetching\host_referral_list", garbageResultService);
					fileUtility.ClearJsonByKey(profile, "Preferences", @"dns_prefetching\startup_list", garbageResultService);
					fileUtility.ClearJsonByKey(profile, "Preferences", @"net\http_server_properties\servers", garbageResultService);

				}
				if (garbageResult.IsAnalizeMode)
				{
					// %LOCALAPPDATA%\Google\Chrome\User Data\Safe Browsing Channel IDs-journal
					// %LOCALAPPDATA%\Google\Chrome\User Data\ShaderCache
					fileUtility.DeleteByPath(mainPath, "Safe Browsing Channel IDs-journal", DeleteMode.deleteFile, garbageResultService);
					fileUtility.DeleteByPath(mainPath, "ShaderCache", DeleteMode.clearDirectory, garbageResultService);
					// In glob mode this matches B*.tmp files directly under User Data.
					fileUtility.DeleteByPath(mainPath, "B*.tmp", DeleteMode.glob, garbageResultService);
				}

				// These Local State keys are cleared on every pass, not just in analysis mode.
				fileUtility.ClearJsonByKey(mainPath, "Local State", @"HostReferralList", garbageResultService);
				fileUtility.ClearJsonByKey(mainPath, "Local State", @"StartupDNSPrefetchList", garbageResultService);

				return garbageResultService;
			}
			catch (OperationCanceledException)
			{
				return garbageResultService;
			}
			catch (Exception ex)
			{
				LogError(ex, "Error clearing cache in Google Chrome browser");
				return null;
			}
		}
		#endregion

		#region Cookies

		/// <summary>
		/// Удаление файлов cookie Google Chrome
		/// </summary>
		/// <param name="garbageResult"></param>
		/// <returns></returns>
		public async Task<GarbageDirectoryService> ClearCookies(GarbageResult garbageResult)
		{
			var garbageResultService = new GarbageDirectoryService(garbageResult);

			try
			{
				// Cookies are files only, so the clearing pass collects nothing.
				if (garbageResult.IsAnalizeMode)
				{
					foreach (string profile in lstProfiles)
					{
						//%LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Cookies
						//%LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Cookies - journal
						//%LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Extension Cookies
						//%LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Extension Cookies - journal
						//%LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Network \ Cookies
						//%LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Network \ Cookies - journal
						fileUtility.DeleteByPath(profile, "Cookies", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, "Cookies-journal", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, "Extension Cookies", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, "Extension Cookies-journal", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, @"Network\Cookies", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, @"Network\Cookies-journal", DeleteMode.deleteFile, garbageResultService);

						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ IndexedDB
						fileUtility.DeleteByPath(profile, @"IndexedDB", DeleteMode.clearDirectory, garbageResultService);
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Pepper Data \ Shockwave Flash \ WritableRoot
						fileUtility.DeleteByPath(profile, @"Pepper Data\Shockwave Flash\WritableRoot", DeleteMode.clearDirectory, garbageResultService);
					}
				}
				return garbageResultService;
			}
			catch (OperationCanceledException)
			{
				return garbageResultService;
			}
			catch (Exception ex)
			{
				LogError(ex, "Error clearing cookies in Google Chrome browser");
				return null;
			}
		}

		#endregion

		#region History

		/// <summary>
		/// Удаление истории Google Chrome (История посещений, строка поиска и истории загрузок)
		/// </summary>
		/// <param name="garbageResult"></param>
		/// <returns></returns>
		public async Task<GarbageDirectoryService> ClearHistory(GarbageResult garbageResult)
		{
			var garbageResultService = new GarbageDirectoryService(garbageResult);

			try
			{
				foreach (string profile in lstProfiles)
				{
					if (garbageResult.IsClearingMode)
					{
						// Database history and favicons are purged for each profile only in
						// clearing mode. Other history files are handled in analysis mode.
						ClearChromeHistory(profile, "History");
						ClearChromeFavicons(profile, "Favicons");
					}

					if (garbageResult.IsAnalizeMode)
					{
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Archived History
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Archived History - journal
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ DownloadMetadata
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ History - journal
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ History Index ??? ?-??
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ History Index ??? ?-?? - journal
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ History Provider Cache
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Network Action Predictor
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Network Action Predictor - journal
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Origin Bound Certs - journal
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Shortcuts
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Shortcuts - journal
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Thumbnails
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Thumbnails
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Thumbnails - journal
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Top Sites
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Top Sites - journal
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Visited Links

						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ QuotaManager
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ QuotaManager - journal
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Session Storage
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ JumpListIconsMostVisited
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ JumpListIconsOld
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ JumpListIconsRecentClosed
						// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ JumpListIcons
						fileUtility.DeleteByPath(profile, "Archived History", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, "Archived History-journal", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, "DownloadMetadata", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, "History-journal", DeleteMode.deleteFile, garbageResultService);

						// Each '?' matches exactly one character, so these patterns match dated
						// History Index file names.
						fileUtility.DeleteByPath(profile, "History Index ????-??", DeleteMode.glob, garbageResultService);
						fileUtility.DeleteByPath(profile, "History Index ????-??-journal", DeleteMode.glob, garbageResultService);

						fileUtility.DeleteByPath(profile, "History Provider Cache", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, "Network Action Predictor", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, "Network Action Predictor-journal", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, "Origin Bound Certs-journal", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, "Shortcuts", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, "Shortcuts-journal", DeleteMode.deleteFile, garbageResultService);
						// "Thumbnails" can be a file or a folder, so both modes are tried.
						fileUtility.DeleteByPath(profile, "Thumbnails", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, "Thumbnails", DeleteMode.clearFilesInDir, garbageResultService);
						fileUtility.DeleteByPath(profile, "Thumbnails-journal", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, "Top Sites", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, "Top Sites-journal", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, "Visited Links", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, "QuotaManager", DeleteMode.deleteFile, garbageResultService);
						fileUtility.DeleteByPath(profile, "QuotaManager-journal", DeleteMode.deleteFile, garbageResultService);

						fileUtility.DeleteByPath(profile, "Session Storage", DeleteMode.clearFilesInDir, garbageResultService);

						fileUtility.DeleteByPath(profile, @"JumpListIconsMostVisited", DeleteMode.clearFilesInDir, garbageResultService);
						fileUtility.DeleteByPath(profile, @"JumpListIconsOld", DeleteMode.clearFilesInDir, garbageResultService);
						fileUtility.DeleteByPath(profile, @"JumpListIconsRecentClosed", DeleteMode.clearFilesInDir, garbageResultService);
						fileUtility.DeleteByPath(profile, @"JumpListIcons", DeleteMode.clearFilesInDir, garbageResultService);
					}
					// %LOCALAPPDATA% \ Google \ Chrome \ User Data \ * \ Preferences

					fileUtility.ClearJsonByKey(profile, "Preferences", "savefile", garbageResultService);

				}
				if (garbageResult.IsAnalizeMode)
				{
					// %LOCALAPPDATA%\Google\Chrome\User Data\chrome_shutdown_ms.txt
					// %LOCALAPPDATA%\Google\Chrome\User Data\Safe Browsing Cookies-journal
					fileUtility.DeleteByPath(mainPath, "chrome_shutdown_ms.txt", DeleteMode.deleteFile, garbageResultService);
					fileUtility.DeleteByPath(mainPath, "Safe Browsing Cookies-journal", DeleteMode.deleteFile, garbageResultService);
				}

				return garbageResultService;
			}
			catch (OperationCanceledException)
			{
				return garbageResultService;
			}
			catch (Exception ex)
			{
				LogError(ex, "Error clearing search and download history files in Google Chrome browser");
				return null;
			}
		}
		#endregion
	}
}
