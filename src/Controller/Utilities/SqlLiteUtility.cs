using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace RalriNia.Controller.Utilities
{
    public class SqlLiteUtility
    {
        public string GetCmdForClearTable(string dbPath, string table, string whereCondition = "") => throw new NotImplementedException();
        public void ExecuteSQLite3(string dbPath, string sqlScript) => throw new NotImplementedException();
        public List<int> GetSqliteInt(string dbPath, string sql, params SQLiteParameter[] parameters) => throw new NotImplementedException();
        public bool TableExists(string dbPath, string table) => throw new NotImplementedException();
        public List<KeyValuePair<long, string>> GetSqlitePair(string dbPath, string sql) => throw new NotImplementedException();
        public List<string> GetSQLiteValues(string dbPath, string sql, Func<SQLiteDataReader, string> map) => throw new NotImplementedException();
    }
}
