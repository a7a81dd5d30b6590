using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;

namespace RalriNia.Controller.Utilities
{
    /// <summary>
    /// Runs SQL on browser databases. Every call opens its own connection and closes it before
    /// returning, so a script's attached databases never outlive the call.
    /// </summary>
    public class SqlLiteUtility
    {
        /// <summary>
        /// The statement that deletes the rows of the table that match the condition (a full
        /// WHERE clause, or "" for all rows), ending with ';'. A table that the database at
        /// dbPath lacks gives "", so that one missing table does not fail the whole script.
        /// </summary>
        public string GetCmdForClearTable(string dbPath, string table, string whereCondition = "")
        {
            if (!TableExists(dbPath, table))
                return "";
            return $"DELETE FROM \"{table}\" {whereCondition}".TrimEnd() + ";";
        }

        /// <summary>
        /// Runs the whole script, all its statements in order, on one connection.
        /// </summary>
        public void ExecuteSQLite3(string dbPath, string sqlScript)
        {
            using var connection = Open(dbPath);
            using var command = new SQLiteCommand(sqlScript, connection);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// The first column of each row as int; text such as Chrome's meta version is converted.
        /// </summary>
        public List<int> GetSqliteInt(string dbPath, string sql, params SQLiteParameter[] parameters)
        {
            return Read(dbPath, sql, reader => Convert.ToInt32(reader.GetValue(0), CultureInfo.InvariantCulture), parameters);
        }

        /// <summary>
        /// Whether the database has a table of that name.
        /// </summary>
        public bool TableExists(string dbPath, string table)
        {
            using var connection = Open(dbPath);
            using var command = new SQLiteCommand("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = @name", connection);
            command.Parameters.AddWithValue("@name", table);
            return Convert.ToInt64(command.ExecuteScalar()) > 0;
        }

        /// <summary>
        /// The rows as pairs: Key = the first column as long, Value = the second as string.
        /// </summary>
        public List<KeyValuePair<long, string>> GetSqlitePair(string dbPath, string sql)
        {
            return Read(dbPath, sql, reader => new KeyValuePair<long, string>(Convert.ToInt64(reader.GetValue(0)), reader.GetValue(1).ToString()));
        }

        /// <summary>
        /// Each row mapped to a string.
        /// </summary>
        public List<string> GetSQLiteValues(string dbPath, string sql, Func<SQLiteDataReader, string> map)
        {
            return Read(dbPath, sql, map);
        }

        /// <summary>
        /// Runs the query on its own connection and maps each row.
        /// </summary>
        private static List<T> Read<T>(string dbPath, string sql, Func<SQLiteDataReader, T> map, params SQLiteParameter[] parameters)
        {
            var values = new List<T>();
            using var connection = Open(dbPath);
            using var command = new SQLiteCommand(sql, connection);
            command.Parameters.AddRange(parameters);
            using var reader = command.ExecuteReader();
            while (reader.Read())
                values.Add(map(reader));
            return values;
        }

        private static SQLiteConnection Open(string dbPath)
        {
            var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = dbPath }.ConnectionString);
            connection.Open();
            return connection;
        }
    }
}
