/*
 * Builds small browser profiles in a temporary folder, runs the Chrome and Firefox history
 * clearing on them, and reads the databases back through SqlLiteUtility. Each test seeds a history
 * database and an icon database with one bookmarked page and one other page. It expects only the
 * bookmarked page and its icon rows to remain, and the visit tables to be emptied.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RalriNia.Controller.Cleaners.Browsers;
using RalriNia.Controller.Utilities;
using RalriNia.Model;
using RalriNia.Model.Garbage;
using Xunit;

namespace RalriNia.Tests
{
    public class BrowserDatabaseTests
    {
        private readonly SqlLiteUtility sqlite = new SqlLiteUtility();

        /// <summary>
        /// A result in the Clearing mode with an empty, non-null item list, passed to each
        /// cleaner's ClearHistory.
        /// </summary>
        private static GarbageResult Clearing() => new GarbageResult(GaldeVexMode.Clearing) { garbageItems = new List<GarbageFile>() };

        /// <summary>
        /// Tables of one id column with one row each.
        /// </summary>
        private static string Filled(params string[] tables) =>
            string.Concat(tables.Select(t => $"CREATE TABLE {t}(id INTEGER); INSERT INTO {t} VALUES(1);"));

        /// <summary>
        /// Adds up the row counts of all the given tables in one query. For tables a and b it runs
        /// SELECT (SELECT count(*) FROM a) + (SELECT count(*) FROM b) and returns that single
        /// value.
        /// </summary>
        private int CountRows(string db, params string[] tables) =>
            sqlite.GetSqliteInt(db, "SELECT " + string.Join(" + ", tables.Select(t => $"(SELECT count(*) FROM {t})")))[0];

        [Fact]
        public async Task ChromeHistoryKeepsOnlyTheBookmarkedPageAndItsIcon()
        {
            using var temp = new TempFolder();
            // Windows accepts both slash and backslash, so this mixed path still names one folder.
            string profile = temp.Local + "\\Google\\Chrome\\User Data/Default/";
            Directory.CreateDirectory(profile);
            // One url, kept.test, sits under the bookmark bar; it is the page the test expects to
            // survive.
            File.WriteAllText(profile + "Bookmarks", "{\"roots\":{\"bookmark_bar\":{\"type\":\"folder\",\"children\":[{\"type\":\"url\",\"url\":\"https://kept.test/\"}]}}}");
            string history = profile + "History", favicons = profile + "Favicons";
            // Filled gives each of these tables one row, so a total of zero afterwards shows that
            // every one of them was emptied.
            string[] cleared = { "visits", "keyword_search_terms", "downloads", "downloads_url_chains", "segments", "segment_usage" };
            // The version is stored as text, as Chrome does.
            sqlite.ExecuteSQLite3(history, "CREATE TABLE meta(key TEXT, value TEXT); INSERT INTO meta VALUES('version', '42');"
                + "CREATE TABLE urls(id INTEGER PRIMARY KEY, url TEXT); INSERT INTO urls VALUES(1, 'https://gone.test/'), (2, 'https://kept.test/');"
                + Filled(cleared));
            // Icon 1 belongs to gone.test and icon 2 to kept.test in all three tables.
            sqlite.ExecuteSQLite3(favicons, "CREATE TABLE icon_mapping(page_url TEXT, icon_id INTEGER); INSERT INTO icon_mapping VALUES('https://gone.test/', 1), ('https://kept.test/', 2);"
                + "CREATE TABLE favicon_bitmaps(icon_id INTEGER); INSERT INTO favicon_bitmaps VALUES(1), (2);"
                + "CREATE TABLE favicons(id INTEGER); INSERT INTO favicons VALUES(1), (2);");

            await new GoogleChrome().ClearHistory(Clearing());

            Assert.Equal(new[] { 2 }, sqlite.GetSqliteInt(history, "SELECT id FROM urls"));
            // Zero here is the sum over all six tables.
            Assert.Equal(0, CountRows(history, cleared));
            // UNION ALL keeps duplicates, so three 2s mean exactly one row, for kept.test, is left
            // in each icon table.
            Assert.Equal(new[] { 2, 2, 2 }, sqlite.GetSqliteInt(favicons,
                "SELECT icon_id FROM icon_mapping UNION ALL SELECT icon_id FROM favicon_bitmaps UNION ALL SELECT id FROM favicons"));
        }

        [Fact]
        public async Task FirefoxHistoryKeepsOnlyBookmarkedPlacesAndTheirIcons()
        {
            using var temp = new TempFolder();
            // Glob reads the backslash in FireFox's "*\places.sqlite" as a separator, so the
            // profile is a real subfolder of the Profiles folder.
            string profile = temp.Roaming + "\\Mozilla\\Firefox\\Profiles/p.default/";
            Directory.CreateDirectory(profile);
            string places = profile + "places.sqlite", favicons = profile + "favicons.sqlite";
            // moz_annos and moz_inputhistory are left out: a missing table gives no statement.
            sqlite.ExecuteSQLite3(places, "CREATE TABLE moz_places(id INTEGER PRIMARY KEY, url TEXT, visit_count INTEGER, frecency INTEGER, last_visit_date INTEGER);"
                + "INSERT INTO moz_places VALUES(1, 'https://gone.test/', 3, 100, 5), (2, 'https://kept.test/', 3, 100, 5);"
                + "CREATE TABLE moz_bookmarks(id INTEGER PRIMARY KEY, fk INTEGER); INSERT INTO moz_bookmarks VALUES(1, 2);"
                + "CREATE TABLE moz_historyvisits(id INTEGER, place_id INTEGER); INSERT INTO moz_historyvisits VALUES(1, 1), (2, 2);");
            // Page 1 with icon 1 is gone.test and page 2 with icon 2 is kept.test, matching the
            // places rows.
            sqlite.ExecuteSQLite3(favicons, "CREATE TABLE moz_pages_w_icons(id INTEGER PRIMARY KEY, page_url TEXT); INSERT INTO moz_pages_w_icons VALUES(1, 'https://gone.test/'), (2, 'https://kept.test/');"
                + "CREATE TABLE moz_icons_to_pages(page_id INTEGER, icon_id INTEGER); INSERT INTO moz_icons_to_pages VALUES(1, 1), (2, 2);"
                + "CREATE TABLE moz_icons(id INTEGER PRIMARY KEY, icon_url TEXT); INSERT INTO moz_icons VALUES(1, 'https://gone.test/favicon.ico'), (2, 'https://kept.test/favicon.ico');");

            await new FireFox().ClearHistory(Clearing());

            // moz_bookmarks points at place 2 through fk, so place 2 is the one expected to
            // remain.
            Assert.Equal(new[] { 2 }, sqlite.GetSqliteInt(places, "SELECT id FROM moz_places"));
            // Both visits go, including the one to the bookmarked place 2.
            Assert.Equal(0, CountRows(places, "moz_historyvisits"));
            Assert.Equal(new[] { 2, 2, 2 }, sqlite.GetSqliteInt(favicons,
                "SELECT id FROM moz_pages_w_icons UNION ALL SELECT page_id FROM moz_icons_to_pages UNION ALL SELECT id FROM moz_icons"));
        }
    }
}
