using Dapper;
using IxdaFen.BasicStructure.Helpers;
using Serilog;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxdaFen.BasicStructure.DataAccess.Helpers
{
    public static class DbCreatorHelper
    {
        private static ILogger Logger => Log.Logger.ForContext(typeof(DbCreator));

        /// <summary>
        /// Wraps a name in double quotes and doubles any inner quote so it can be spliced into SQL
        /// as an identifier; null becomes an empty quoted name.
        /// </summary>
        private static string QuoteIdentifier(string name) => "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";

        public static bool IsTableExist(IDbConnection connection, string tableName)
        {
            // EXISTS yields 0 or 1, and FirstOrDefault turns a missing row into 0.
            var isTableExist = connection.Query<int>("SELECT EXISTS (SELECT * FROM sqlite_master WHERE type='table' AND name=@tableName);", new { tableName }).FirstOrDefault() > 0;
            Logger.Here().Debug($"Table \"{tableName}\" {(isTableExist ? "exist" : "not exist")} in table: \"{tableName}\"");

            return isTableExist;
        }

        public static bool IsColumnExist(IDbConnection connection, string tableName, string columnName)
        {
            var isColumnExist = connection.Query<int>("SELECT COUNT(*) AS \"CNTREC\" FROM pragma_table_info(@tableName) WHERE name=@columnName;", new { tableName, columnName }).FirstOrDefault() > 0;
            Logger.Here().Debug($"Column \"{columnName}\" {(isColumnExist ? "exist" : "not exist")} in table: \"{tableName}\"");

            return isColumnExist;
        }

        /// <summary>
        /// Runs insertTableSql only when the table is absent.
        /// </summary>
        public static void CheckTableExistAndExecute(IDbConnection connection, string tableName, string insertTableSql)
        {
            var isTableExist = IsTableExist(connection, tableName);
            if (!isTableExist) connection.Execute(insertTableSql);
        }

        /// <summary>
        /// Runs tableSql only when the table is already present.
        /// </summary>
        public static void CheckTableNotExistAndExecute(IDbConnection connection, string tableName, string tableSql)
        {
            var isTableExist = IsTableExist(connection, tableName);
            if (isTableExist) connection.Execute(tableSql);
        }

        public static void CheckColumnsAndExecute(IDbConnection connection, string tableName, string columnName, string insertColSql)
        {
            var isColumnExist = IsColumnExist(connection, tableName, columnName);
            if (!isColumnExist) connection.Execute(insertColSql);
        }

        /// <summary>
        /// Runs querySql once if any listed column is missing; every column is still probed because
        /// &amp;= does not short-circuit, and an empty list never runs it.
        /// </summary>
        public static void CheckListColumnsAndExecute(IDbConnection connection, string tableName, List<string> columnNames, string querySql)
        {
            var isColumnsExist = true;
            foreach (var columnName in columnNames)
                isColumnsExist &= IsColumnExist(connection, tableName, columnName);
                
            if (!isColumnsExist) connection.Execute(querySql);
        }

        /// <summary>
        /// Same check as CheckColumnsAndExecute, with the query inline.
        /// </summary>
        public static void CheckColumns(IDbConnection connection, string tableName, string columnName, string insertColSql)
        {
            var isColumnExist = connection.Query<int>("SELECT COUNT(*) AS \"CNTREC\" FROM pragma_table_info(@tableName) WHERE name=@columnName;", new { tableName, columnName }).FirstOrDefault() > 0;
            Logger.Here().Information($"Column \"{columnName}\" {(isColumnExist ? "exist" : "not exist")} in table: \"{tableName}\"");
            if (!isColumnExist) connection.Execute(insertColSql);
        }

        /// <summary>
        /// Runs deleteColSql only when the column is present.
        /// </summary>
        public static void DeleteColumns(IDbConnection connection, string tableName, string columnName, string deleteColSql)
        {
            var isColumnExist = connection.Query<int>("SELECT COUNT(*) AS \"CNTREC\" FROM pragma_table_info(@tableName) WHERE name=@columnName;", new { tableName, columnName }).FirstOrDefault() > 0;
            Logger.Here().Information($"Column \"{columnName}\" {(isColumnExist ? "exist" : "not exist")} in table: \"{tableName}\"");
            if (isColumnExist)
                connection.Execute(deleteColSql);
        }

        /// <summary>
        /// Checks the storage class of the first row's value, not the declared column type, and
        /// runs query when it differs ignoring case, e.g. stored 'text' against expected 'integer'.
        /// An empty table returns no row, so nothing runs.
        /// </summary>
        public static void CheckColumnType(IDbConnection connection, string tableName, string columnName, string expectedType, string query)
        {
            var columnType = connection.Query<string>($"SELECT typeof({QuoteIdentifier(columnName)}) FROM {QuoteIdentifier(tableName)} LIMIT 1;").FirstOrDefault();
            Logger.Here().Information($"Column \"{columnName}\" has type {columnType} in table: \"{tableName}\"");

            if (columnType != null && !columnType.Equals(expectedType, System.StringComparison.InvariantCultureIgnoreCase))
                connection.Execute(query);
        }
    }
}
