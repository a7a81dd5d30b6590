using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GlobExpressions;
using RalriNia.Controller.Cleaners.Base;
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
	/// Cleaner for Firefox profiles. File deletion happens only in analysis mode, and database
	/// purging happens only in clearing mode, so one category callback serves both passes.
	/// </summary>
	[Cleaner]
	public class FireFox : BaseCleaner
	{
		private readonly string mainPath;
		private readonly string profileDefault;
		private readonly FileUtility fileUtility;
		private SqlLiteUtility sqlLiteUtility;

		public FireFox()
		{
			fileUtility = new FileUtility();
			sqlLiteUtility = new SqlLiteUtility();
			// AppData (the roaming folder) is where profiles hold their databases. Cache folders
			// are reached through LocalApplicationData instead.
			mainPath = string.Join("\\", AppData, "Mozilla\\Firefox");
			profileDefault = string.Join("\\", AppData, "Mozilla\\Firefox\\Profiles");
		}

		public override string AppPath => mainPath;

		public override string AppName => "Firefox";

		public override string ProcessName => "firefox";

		public override MenuIcon Icon => new()
		{ Name = "FirefoxIcon", Width = 30, Height = 30 };

		public override bool IsVisible => true;


		/// <summary>
		/// Returns a fresh list on every call. Each category's Name is the key for its cleaner, and
		/// funcClearing is the callback that runs for it.
		/// </summary>
		public override List<GarbageCategory> GetCategories(GarbageResult garbageResult)
		{
			return new List<GarbageCategory>
			{
				// Кэшированные файлы Firefox
				new GarbageCategory
				{
					Name = "cache",
					TitleName = LocService.GetString("CacheFiles"),
					Description = LocService.GetString("BrowserFireFoxScaning"),
					Icon = new MenuIcon { Name = "GarbageBrowserCache", Height = 30, Width = 30 },
					funcClearing = (result) => ClearCache(result)
				},

				// История Firefox(история посещений, строка поиска и история загрузок)
				new GarbageCategory
				{
					Name = "history",
					TitleName = LocService.GetString("BrowserHistory"),
					Description = LocService.GetString("BrowserFireFoxScaning"),
					Icon = new MenuIcon { Name = "GarbageBrowserHistory", Height = 30, Width = 30 },
					funcClearing = (result) => ClearHistory(result)
				},

				// Файлы cookie Firefox
				new GarbageCategory
				{
					Name = "cookies",
					TitleName = LocService.GetString("CookieFiles"),
					Description = LocService.GetString("BrowserFireFoxScaning"),
					Icon = new MenuIcon { Name = "GarbageBrowserCookie", Height = 30, Width = 30 },
					funcClearing = (result) => ClearCookies(result)
				},
			};
		}


		/// <summary>
		/// Удаление кэшированных файлов Firefox
		/// </summary>
		/// <param name="garbageResult"></param>
		/// <returns></returns>
		public async Task<GarbageDirectoryService> ClearCache(GarbageResult garbageResult)
		{
			var garbageResultService = new GarbageDirectoryService(garbageResult);

			try
			{
				// Cache has only files, no database rows, so the clearing pass returns the empty
				// service right away.
				if (!garbageResult.IsAnalizeMode)
					return garbageResultService;

				//%LOCALAPPDATA% \ Mozilla \ Firefox \ Profiles \ * \ cache2
				//%LOCALAPPDATA% \ Mozilla \ Firefox \ Profiles \ * \ startupCache
				//%LOCALAPPDATA% \ Mozilla \ Firefox \ Profiles \ * \ jumpListCache
				//%LOCALAPPDATA% \ Mozilla \ Firefox \ Profiles \ * \ OfflineCache
				//%APPDATA% \ Mozilla \ Firefox \ Profiles \ * \ netpredictions.sqlite

				fileUtility.DeleteByPath(LocalApplicationData, @"Mozilla\Firefox\Profiles\*\cache2", DeleteMode.clearDirectory, garbageResultService);
				fileUtility.DeleteByPath(LocalApplicationData, @"Mozilla\Firefox\Profiles\*\startupCache", DeleteMode.clearDirectory, garbageResultService);
				fileUtility.DeleteByPath(LocalApplicationData, @"Mozilla\Firefox\Profiles\*\jumpListCache", DeleteMode.clearDirectory, garbageResultService);
				fileUtility.DeleteByPath(LocalApplicationData, @"Mozilla\Firefox\Profiles\*\OfflineCache", DeleteMode.clearDirectory, garbageResultService);

				// In glob mode the pattern "*\netpredictions.sqlite" matches that file in every
				// profile folder under Profiles.
				fileUtility.DeleteByPath(profileDefault, @"*\netpredictions.sqlite", DeleteMode.glob, garbageResultService);

				return garbageResultService;
			}
			catch (OperationCanceledException)
			{
				// Cancellation returns whatever was collected so far. Other exceptions return
				// null, so callers must handle both outcomes.
				return garbageResultService;
			}
			catch (Exception ex)
			{
				LogError(ex, "Error clearing cache in Firefox browser");
				return null;
			}
		}

		/// <summary>
		/// Удаление файлов cookie Firefox
		/// </summary>
		/// <param name="garbageResult"></param>
		/// <returns></returns>
		public async Task<GarbageDirectoryService> ClearCookies(GarbageResult garbageResult)
		{
			var garbageResultService = new GarbageDirectoryService(garbageResult);

			try
			{
				// Cookies are files only, so nothing happens outside analysis mode.
				if (!garbageResult.IsAnalizeMode)
					return garbageResultService;


				//%APPDATA% \ Mozilla \ Firefox \ Profiles \ * \ cookies.txt
				//%APPDATA% \ Mozilla \ Firefox \ Profiles \ * \ cookies.sqlite
				//%APPDATA% \ Mozilla \ Firefox \ Profiles \ * \ cookies.sqlite - shm
				//%APPDATA% \ Mozilla \ Firefox \ Profiles \ * \ cookies.sqlite - wal
				//%APPDATA% \ Mozilla \ Firefox \ Profiles \ * \ storage \ default \ http *
				//%APPDATA% \ Mozilla \ Firefox \ Profiles \ * \ storage \ default \ http *


				fileUtility.DeleteByPath(profileDefault, @"*\cookies.txt", DeleteMode.glob, garbageResultService);
				fileUtility.DeleteByPath(profileDefault, @"*\cookies.sqlite", DeleteMode.glob, garbageResultService);
				fileUtility.DeleteByPath(profileDefault, @"*\cookies.sqlite-shm", DeleteMode.glob, garbageResultService);
				fileUtility.DeleteByPath(profileDefault, @"*\cookies.sqlite-wal", DeleteMode.glob, garbageResultService);
				// The first http* call matches files that sit directly in storage\default. The
				// second call removes the matching origin directories.
				fileUtility.DeleteByPath(profileDefault, @"*\storage\default\http*", DeleteMode.glob, garbageResultService);
				fileUtility.DeleteByPath(profileDefault, @"*\storage\default\http*", DeleteMode.deleteDirectory, garbageResultService);

				return garbageResultService;
			}
			catch (OperationCanceledException)
			{
				return garbageResultService;
			}
			catch (Exception ex)
			{
				LogError(ex, "Error clearing cookies in Firefox browser");
				return null;
			}
		}


		/// <summary>
		/// Удаление истории Firefox (История посещений, строка поиска и история загрузок)
		/// </summary>
		/// <param name="garbageResult"></param>
		/// <returns></returns>
		public async Task<GarbageDirectoryService> ClearHistory(GarbageResult garbageResult)
		{
			var garbageResultService = new GarbageDirectoryService(garbageResult);

			try
			{
				// Analysis and clearing are separate checks rather than else-if, so a result with
				// both flags set runs both parts.
				if (garbageResult.IsAnalizeMode)
				{
					// %APPDATA% \ Mozilla \ Firefox \ Profiles \ * \ SiteSecurityServiceState.txt
					// %LOCALAPPDATA% \ Mozilla \ Firefox \ Profiles \ * \ thumbnails
					// %APPDATA% \ Mozilla \ Firefox \ Profiles \ * \ history.dat
					// %APPDATA% \ Mozilla \ Firefox \ Profiles \ * \ downloads.rdf
					// %APPDATA% \ Mozilla \ Firefox \ Profiles \ * \ downloads.sqlite
					// %APPDATA% \ Mozilla \ Firefox \ Profiles \ * \ AlternateServices.txt

					fileUtility.DeleteByPath(profileDefault, @"*\SiteSecurityServiceState.txt", DeleteMode.glob, garbageResultService);
					fileUtility.DeleteByPath(LocalApplicationData, @"Mozilla\Firefox\Profiles\*\thumbnails", DeleteMode.clearDirectory, garbageResultService);
					fileUtility.DeleteByPath(profileDefault, @"*\history.dat", DeleteMode.glob, garbageResultService);
					fileUtility.DeleteByPath(profileDefault, @"*\downloads.rdf", DeleteMode.glob, garbageResultService);
					fileUtility.DeleteByPath(profileDefault, @"*\downloads.sqlite", DeleteMode.glob, garbageResultService);
					fileUtility.DeleteByPath(profileDefault, @"*\AlternateServices.txt", DeleteMode.glob, garbageResultService);
				}

				if (garbageResult.IsClearingMode)
				{
					// Glob.Files yields paths relative to profileDefault, so each path is rebuilt
					// to an absolute path before the database is opened.
					foreach (string path in Glob.Files(profileDefault, @"*\places.sqlite"))
					{
						ClearFirefoxHistory(Path.Combine(profileDefault, path));
					}

					// Icons run after places because ClearFirefoxFavicons reads bookmarks from the
					// places.sqlite in the same profile folder.
					foreach (string path in Glob.Files(profileDefault, @"*\favicons.sqlite"))
					{
						ClearFirefoxFavicons(Path.Combine(profileDefault, path));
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
				LogError(ex, "Error clearing search and download history files in Firefox browser");
				return null;
			}
		}

		/// <summary>
		/// Clear history in the FireFox DB
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		private bool ClearFirefoxHistory(string path)
		{
			try
			{
				if (!File.Exists(path))
				{
					LogError("Error clearing table Favicons. File " + path + " is not found");
					return false;
				}

				string sqlCmd = "";
				bool isTableExist_moz_places = sqlLiteUtility.TableExists(path, "moz_places");

				// Delete all URLs from the table that aren't bookmarked
				if (isTableExist_moz_places)
				{
					// A place is kept only if at least one moz_bookmarks row points to it through
					// fk. The left join leaves moz_bookmarks.id null for unbookmarked places.
					string whereCondition = "where id in (select moz_places.id from moz_places left join moz_bookmarks on moz_bookmarks.fk = moz_places.id where moz_bookmarks.id is null);";
					sqlCmd += sqlLiteUtility.GetCmdForClearTable(
								path,
								"moz_places",
								whereCondition
							);

					// Clear remaining fields
					sqlCmd += "update moz_places set visit_count=0, frecency=-1, last_visit_date=null;";
				}

				// Delete all items from moz_annos that don't match an existing place
				if (isTableExist_moz_places)
				{
					// This runs after the moz_places delete, so it also catches annotations whose
					// places were removed earlier in the same batch.
					string whereCondition = "where id in (select moz_annos.id from moz_annos left join moz_places on moz_annos.place_id = moz_places.id where moz_places.id is null);";
					sqlCmd += sqlLiteUtility.GetCmdForClearTable(
								path,
								"moz_annos",
								whereCondition
							);
				}

				// Delete all favicons now not in use
				if (isTableExist_moz_places && sqlLiteUtility.TableExists(path, "moz_favicons"))
				{
					// Only favicons still referenced by a surviving place are kept.
					string whereCondition = "where id not in (select favicon_id from moz_places where favicon_id is not null);";
					sqlCmd += sqlLiteUtility.GetCmdForClearTable(
								path,
								"moz_favicons",
								whereCondition
							);
				}

				// Delete all origins now not in use
				if (isTableExist_moz_places && sqlLiteUtility.TableExists(path, "moz_origins"))
				{
					// An origin is kept only while some remaining place refers to it.
					string whereCondition = "where id not in (select distinct origin_id from moz_places)";
					sqlCmd += sqlLiteUtility.GetCmdForClearTable(
								path,
								"moz_origins",
								whereCondition
							);

					sqlCmd += "update moz_origins set frecency=-1;";
				}

				if (sqlLiteUtility.TableExists(path, "moz_meta"))
				{
					// Cached origin frecency stats in moz_meta would be stale after the reset, so
					// they are dropped.
					sqlCmd += "delete from moz_meta where key like 'origin_frecency_%';";
				}

				// Delete all items from moz_historyvisits
				sqlCmd += "delete from moz_historyvisits;";

				if (isTableExist_moz_places)
				{
					// Input history is pruned to the places that remain after the deletes above.
					string whereCondition = "where place_id not in (select distinct id from moz_places)";
					sqlCmd += sqlLiteUtility.GetCmdForClearTable(
								path,
								"moz_inputhistory",
								whereCondition
							);
				}

				if (sqlLiteUtility.TableExists(path, "moz_hosts"))
				{
					sqlCmd += sqlLiteUtility.GetCmdForClearTable(
								path,
								"moz_hosts",
								""
							);
					sqlCmd += "delete from moz_hosts;";
				}


				// The statements accumulated in sqlCmd run here in one call, in the order they
				// were appended.
				sqlLiteUtility.ExecuteSQLite3(path, sqlCmd);
				return true;
			}
			catch (Exception ex)
			{
				LogError(ex, @$"Error while trying to clear tables in DB {path}");
				return false;
			}
		}

		/// <summary>
		/// Clear favicons in the FireFox DB
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		private bool ClearFirefoxFavicons(string path)
		{
			try
			{
				if (!File.Exists(path))
				{
					LogError("Error clearing History table. File" + path + " is not found");
					return false;
				}

				string sqlCmd = "";
				// moz_favicons
				string placesDBPath = Path.Combine(Path.GetDirectoryName(path), "places.sqlite");

				// The sibling places.sqlite is attached as "places" so the bookmark subquery can
				// run inside this database.
				sqlCmd += $@"attach database ""{placesDBPath}"" as places;";

				// {0} is the schema prefix ("places." when attached, empty when places.sqlite is
				// queried directly). {1} is an extra filter appended after the subquery.
				string subQueryPlacesBookmarksUrlsTemplate = @"select url from {0}moz_places where id in (select distinct fk from {0}moz_bookmarks where fk is not null){1}";

				string whereCondition = "where page_url not in ("
										+ string.Format(subQueryPlacesBookmarksUrlsTemplate, "places.", "")
										+ ")";


				sqlCmd += sqlLiteUtility.GetCmdForClearTable(
							path,
							"moz_pages_w_icons",
							whereCondition
						);

				// Delete all items from moz_icons_to_pages now not in use
				whereCondition = "where page_id not in (select id from moz_pages_w_icons)";
				sqlCmd += sqlLiteUtility.GetCmdForClearTable(
							path,
							"moz_icons_to_pages",
							whereCondition
						);

				// The first batch must finish before moz_icons is read, so that the unlinked-icon
				// query sees the pruned moz_icons_to_pages.
				sqlLiteUtility.ExecuteSQLite3(path, sqlCmd);


				// moz_icons		
				string sqlCondition = "select id, icon_url from moz_icons where (id not in (select icon_id from moz_icons_to_pages))";

				// Get ignore
				var id_urlAllIcons = sqlLiteUtility
					.GetSqlitePair(path, sqlCondition);


				// Reads places.sqlite directly, with no attach. javascript: bookmarks are left out
				// before their URLs go to RemovePathFromUrl.
				var bookmarkedSitesUrlList = sqlLiteUtility.GetSQLiteValues(
					placesDBPath,
					string.Format(subQueryPlacesBookmarksUrlsTemplate, "", " and url NOT LIKE 'javascript:%'"),
					reader => reader[0].ToString()
				);

				// После открытия вкладок recentClosed неиспользуемые фавиконки становятся использованными, 
				// добавляется соотв. запись в moz_pages_w_icons, но url в ней почему-то хранится без пути, 
				// тогда как в history этот же url хранится с путём, поэтому при таком схождении в 
				// moz_pages_w_icons НЕ добавляется запись имеющая url с path. Вся эта муть будет работать лишь 
				// пока в БД moz_pages_w_icons не будет создана запись, имеющая path. Возможно лучше добавлять 
				// ("NOT LIKE %page/%") в where запрос
				var bookmarkedUrlsDomains = bookmarkedSitesUrlList.Select(x => RemovePathFromUrl(x)).ToList();

				var ignoredIconsId = id_urlAllIcons.Where(pair => !bookmarkedUrlsDomains.Contains(RemovePathFromUrl(pair.Value)) || new Uri(RemoveFakeFaviconPrefix(pair.Value)).AbsolutePath.Count(ch => ch == '/') > 1)
					.Select(pair => pair.Key).ToList();

				// Delete favicons of sites that are not bookmarked and of nested pages of bookmarked sites
				whereCondition = "where (id in (" + string.Join(",", ignoredIconsId) + "))";
				sqlCmd += sqlLiteUtility.GetCmdForClearTable(
							path,
							"moz_icons",
							whereCondition
						);

				// sqlCmd still holds the first batch, including the attach, so those statements
				// run again before the moz_icons delete.
				sqlLiteUtility.ExecuteSQLite3(path, sqlCmd);
				return true;
			}
			catch (Exception ex)
			{
				LogError(ex, @$"Error while trying to clear tables in DB {path}");
				return false;
			}
		}

		private string RemovePathFromUrl(string url)
		{
			if (!string.IsNullOrEmpty(url))
			{
				url = RemoveFakeFaviconPrefix(url);
				Uri originalUri = new Uri(url);
				var shortenedUriBuilder = new UriBuilder(originalUri.Scheme, originalUri.Host);
				return shortenedUriBuilder.ToString();
			}
			return "";
		}

		private static string RemoveFakeFaviconPrefix(string url) =>
			url.StartsWith("fake-favicon-uri:", StringComparison.Ordinal) ? url.Substring("fake-favicon-uri:".Length) : url;
	}

}
