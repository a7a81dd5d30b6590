using RalriNia.Controller.Services;
using RalriNia.Controller.Utilities;
using RalriNia.Model;
using RalriNia.Model.ComponentModel;
using RalriNia.Model.Garbage;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace RalriNia.Controller.Cleaners.Browsers
{
    /// <summary>
    /// Has no Cleaner attribute and returns no categories of its own; it provides profile discovery
    /// and SQLite history and favicon clearing for Chromium-based cleaners.
    /// </summary>
    public class Chromium : Base.BaseCleaner
    {
        /// <summary>
        /// A utility class for working with SQLite databases.
        /// </summary>
        private readonly SqlLiteUtility sqlLiteUtility;

        public Chromium()
        {
            sqlLiteUtility = new SqlLiteUtility();
        }

        public override List<GarbageCategory> GetCategories(GarbageResult garbageResult)
        {
            // Empty on purpose: this class only supplies helper methods to other cleaners.
            return new List<GarbageCategory>();
        }

        #region Properties
        public override string AppPath => Path.Combine(LocalApplicationData, @"Chromium\User Data");
        public override string AppName => "Chromium";
        public override string ProcessName => "chromium.exe";

        public override MenuIcon Icon => new MenuIcon() { Name = "ChromeIcon" };

        public override bool IsVisible => true;
        #endregion

        /// <summary>
        /// Retrieve a list of profiles for a given path.
        /// </summary>
        /// <param name="mainPath">The main path to search for profiles.</param>
        /// <returns>A list of profiles found under the given main path.</returns>
        public List<string> GetProfiles(string mainPath)
        {
            try
            {
                List<string> profiles = new List<string>();
                if (Directory.Exists(mainPath))
                {
                    // Only Default and folders starting with Profile are treated as profiles;
                    // other subfolders of User Data are skipped.
                    var defaultProfile = Directory.GetDirectories(mainPath, "Default");
                    var additionalProfiles = Directory.GetDirectories(mainPath, "Profile*");
                    var allProfiles = defaultProfile.Concat(additionalProfiles);
                    foreach (var item in allProfiles)
                    {
                        // GetDirectories already returns full paths, and Path.Combine returns its
                        // second argument when that argument is rooted, so the result is
                        // unchanged.
                        string profilePath = Path.Combine(mainPath, item);
                        profiles.Add(profilePath);
                    }
                }
                return profiles;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, $"Error defining profiles for path {mainPath}");
                // Any I/O error gives an empty list, so callers see the same result as when the
                // browser is not installed.
                return new List<string>();
            }
        }

        /// <summary>
        /// Cleans the Chrome favicons data from the specified database file.
        /// </summary>
        /// <param name="basePath">The base path where the database file is located.</param>
        /// <param name="path">The file path of the database to be cleared.</param>
        /// <returns>True if the cleaning process is successful without errors; otherwise, false.</returns>
        public bool ClearChromeFavicons(string basePath, string path)
        {
            try
            {
                foreach (var file in GlobExpressions.Glob.Files(basePath, path))
                {
                    string pathDB = Path.Combine(basePath, file);

                    if (!File.Exists(pathDB))
                    {
                        LoggerService.LogError($"Error clearing table Favicons. File {pathDB} is not found");
                        continue;
                    }
                    // The History database sits next to the Favicons file in the same profile, so
                    // its presence decides which cleanup rules can run.
                    string pathHistory = Path.Combine(Path.GetDirectoryName(pathDB), "History");

                    // With no History file the schema is assumed to be version 38, which takes the
                    // newer icon_mapping branch without a History filter.
                    int version = File.Exists(pathHistory) ? GetChromeHistoryVersion(pathHistory) : 38;
                    string sql = "";
                    // Newer schemas map pages to icons through icon_mapping, so mappings go first
                    // and bitmaps and icons then lose every row that no mapping points to.
                    if (version >= 4)
                    {
                        string condition = "";
                        if (File.Exists(pathHistory))
                        {
                            // History is attached so that pages still present in History keep
                            // their icons; without it every mapping is removed.
                            sql += $@"attach database ""{pathHistory}"" as History;";
                            condition = @"WHERE page_url NOT IN (SELECT DISTINCT url FROM History.urls)";
                        }
                        sql += sqlLiteUtility.GetCmdForClearTable(pathDB, "icon_mapping", condition);

                        condition = @"WHERE icon_id NOT IN (SELECT DISTINCT icon_id FROM icon_mapping)";
                        sql += sqlLiteUtility.GetCmdForClearTable(pathDB, "favicon_bitmaps", condition);

                        // Must run after the icon_mapping cleanup in the same script, or orphaned
                        // icons would still appear referenced.
                        condition = "WHERE id NOT IN (SELECT DISTINCT icon_id FROM icon_mapping)";
                        sql += sqlLiteUtility.GetCmdForClearTable(pathDB, "favicons", condition);
                    }

                    else if (version == 3)
                    {
                        string condition = "";
                        if (File.Exists(pathHistory))
                        {
                            sql += $@"attach database ""{pathHistory}"" as History;";
                            // In the older schema the urls table points directly at favicons, so
                            // icons still in use are kept.
                            condition = @"WHERE id NOT IN (SELECT DISTINCT favicon_id FROM History.urls)";
                        }
                        sql += sqlLiteUtility.GetCmdForClearTable(pathDB, "favicons", condition);
                    }
                    else
                    {
                        // Versions below 3 have no known layout; the throw ends the whole loop and
                        // the method returns false.
                        throw new InvalidOperationException($"{pathDB} is version {version}");
                    }
                    // All statements for one file run in one call, so their order within the
                    // script is kept.
                    sqlLiteUtility.ExecuteSQLite3(pathDB, sql);
                }
                return true;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, $"Error while trying to clear tables in DB {Path.Combine(basePath, path)}");
                return false;
            }
        }

        /// <summary>
        /// Cleans the Chrome browsing history data stored in the specified database file.
        /// </summary>
        /// <param name="basePath">The base path where the database is located.</param>
        /// <param name="path">The relative path of the database file to be cleaned.</param>
        /// <returns>True if the cleaning process is successful without errors; otherwise, false.</returns>
        public bool ClearChromeHistory(string basePath, string path)
        {
            try
            {
                foreach (var file in GlobExpressions.Glob.Files(basePath, path))
                {
                    string pathDB = Path.Combine(basePath, file);
                    if (!File.Exists(pathDB))
                    {
                        LoggerService.LogError($"Error clearing History table. File{pathDB} is not found");
                        continue;
                    }
                    string condition = "";
                    // Rows whose URL is bookmarked are kept so bookmarks keep their history
                    // entries, for example ids 5 and 12 give WHERE id NOT IN (5,12).
                    List<int> bookmarkIds = GetChromeBookmarkIds(pathDB);
                    if (bookmarkIds.Count > 0)
                    {
                        // The ids are integers read from the database, which is why joining them
                        // straight into the SQL is acceptable here.
                        string ids = string.Join(",", bookmarkIds);
                        condition = $@"WHERE id NOT IN ({ids})";
                    }

                    string sql = sqlLiteUtility.GetCmdForClearTable(pathDB, "urls", condition);

                    // Visits and keyword terms are cleared completely, even for kept bookmark
                    // rows.
                    sql += sqlLiteUtility.GetCmdForClearTable(pathDB, "visits");

                    sql += sqlLiteUtility.GetCmdForClearTable(pathDB, "keyword_search_terms");

                    // Download and segment tables exist only from version 20, and the URL chain
                    // table only from 28.
                    int version = GetChromeHistoryVersion(pathDB);
                    if (version >= 20)
                    {
                        if (version >= 28)
                        {
                            sql += sqlLiteUtility.GetCmdForClearTable(pathDB, "downloads");
                            sql += sqlLiteUtility.GetCmdForClearTable(pathDB, "downloads_url_chains");
                        }
                        else
                            sql += sqlLiteUtility.GetCmdForClearTable(pathDB, "downloads");

                        sql += sqlLiteUtility.GetCmdForClearTable(pathDB, "segments");
                        sql += sqlLiteUtility.GetCmdForClearTable(pathDB, "segment_usage");
                    }
                    sqlLiteUtility.ExecuteSQLite3(pathDB, sql);
                }
                return true;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, $"Error while trying to clear tables in DB {Path.Combine(basePath, path)}");
                return false;
            }
        }

        /// <summary>
        /// Retrieves the version of the Chrome browsing history database associated with the specified path.
        /// </summary>
        /// <param name="path">The path to the Chrome browsing history database file.</param>
        /// <param name="fn">The name of the database file (default is "History").</param>
        /// <returns>The version number of the Chrome browsing history database.</returns>
        private int GetChromeHistoryVersion(string path, string fn = "History")
        {
            string historyPath = Path.Combine(Path.GetDirectoryName(path), fn);
            string sql = "select value from meta where key='version'";
            // Takes the first result, so a missing version row is expected to throw, which the
            // callers turn into false.
            return sqlLiteUtility.GetSqliteInt(historyPath, sql)[0];
        }

        /// <summary>
        /// Retrieves a list of bookmarked URLs from a Chrome bookmarks file.
        /// </summary>
        /// <param name="path">The path to the Chrome bookmarks file.</param>
        /// <returns>A list of bookmarked URLs from the Chrome bookmarks file.</returns>
        private List<string> GetChromeBookmarkUrls(string path)
        {
            // Throws when the file is not valid JSON; ClearChromeHistory catches that and skips
            // the rest of the glob.
            JObject bookmarksJObject = JObject.Parse(File.ReadAllText(path));
            JToken roots = bookmarksJObject["roots"];

            // A set, so a URL bookmarked in several folders is looked up only once.
            HashSet<string> urlsBMs = new HashSet<string>();
            foreach (JProperty root in roots)
            {
                ExtractUrls(root.Value, urlsBMs);
            }
            return new List<string>(urlsBMs);
        }

        /// <summary>
        /// Recursively extracts URLs from a JSON token representing Chrome bookmarks.
        /// </summary>
        /// <param name="node">The JSON token representing a node in the bookmark structure.</param>
        /// <param name="urls">The set to which extracted URLs will be added.</param>
        private void ExtractUrls(JToken node, HashSet<string> urls)
        {
            // Non-object tokens are ignored so stray values in roots do not break the walk.
            if (node.Type != JTokenType.Object) return;

            string type = (string)node["type"];
            if (type == null) return;

            if (type == "folder")
            {
                // Folders recurse through children; a folder without children makes the foreach
                // throw.
                foreach (JToken child in node["children"])
                    ExtractUrls(child, urls);
            }
            else if (type == "url" && node["url"] != null)
            {
                urls.Add((string)node["url"]);
            }
        }

        /// <summary>
        /// Retrieves the IDs of Chrome bookmarks associated with the specific history file.
        /// </summary>
        /// <param name="historyPath">The path to the history file.</param>
        /// <returns>A list containing the IDs of Chrome bookmarks associated with the history file.</returns>
        private List<int> GetChromeBookmarkIds(string historyPath)
        {
            // Bookmarks is read from the same profile folder as the History file passed in.
            string bookmarkPath = Path.Combine(Path.GetDirectoryName(historyPath), "Bookmarks");
            if (!File.Exists(bookmarkPath)) return new List<int>();

            List<string> urlsBM = GetChromeBookmarkUrls(bookmarkPath);

            List<int> ids = new List<int>();
            foreach (string url in urlsBM)
            {
                // The URL goes through a parameter because bookmark URLs can contain quotes.
                List<int> id = sqlLiteUtility.GetSqliteInt(historyPath, $@"SELECT id FROM urls WHERE url = @url", new SQLiteParameter("@url", url));
                if (id.Count > 0)
                {
                    // Only the first matching row is kept if a URL appears more than once.
                    ids.Add(id.First());
                }
            }
            return ids;
        }
    }
}
