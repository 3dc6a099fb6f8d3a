using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace QuareTro
{
    /// <summary>
    /// The data manager over the local data file (an SQLite database, Resources/ELTERIA.db beside
    /// the engine). Each query opens its own connection, so loaders may read in parallel; the
    /// commands of a transaction share the transaction's connection.
    /// </summary>
    public class SerializedDataManager : BaseDataManager
    {
        public SerializedDataManager(bool isDebugMode, ApplicationTypes applicationType, string dbPath, string dbName, string[] pluginsFolders)
            : base(isDebugMode, false, false, false, applicationType, dbPath, dbName, null, null, pluginsFolders ?? Array.Empty<string>())
        {
            // A relative folder is taken beside the engine's own file (its code base, as a
            // shadow-copied assembly's location is elsewhere).
            DataFilePath = Path.IsPathRooted(dbPath) ? Path.Combine(dbPath, dbName)
                : Path.Combine(Path.GetDirectoryName(Uri.UnescapeDataString(new UriBuilder(typeof(SerializedDataManager).Assembly.CodeBase).Path)), dbPath, dbName);
            if (!File.Exists(DataFilePath))
                throw new FileNotFoundException("The data file is missing.", DataFilePath);
            // Reading the metadata view both checks the file and sets SystemData.
            if (!TestConnection())
                throw new IOException($"Unable to read the data file {DataFilePath}.");
        }

        public string DataFilePath { get; }

        public override string DbType => "SQLite";

        public override string ConnectionString => new SQLiteConnectionStringBuilder { DataSource = DataFilePath, FailIfMissing = true }.ToString();

        public override IEnumerable<LooseItemInfo> LoadLooseItemsInfo()
        {
            List<LooseItemInfo> result = new List<LooseItemInfo>();
            using (IDataReader reader = ExecQuery("SELECT * FROM AS400_STOCK_ITEMS_VIEW"))
            {
                while (reader.Read())
                    result.Add(new LooseItemInfo(reader));
            }
            return result;
        }

        private SQLiteConnection OpenConnection()
        {
            SQLiteConnection connection = new SQLiteConnection(ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// A command on the transaction's connection, or on a new connection when there is no
        /// transaction. Parameter names are given with or without the leading @.
        /// </summary>
        private SQLiteCommand CreateCommand(IDbTransaction transaction, string query, IEnumerable<(Type type, string name, object value)> namedParams)
        {
            SQLiteCommand command = transaction == null
                ? new SQLiteCommand(query, OpenConnection())
                : new SQLiteCommand(query, (SQLiteConnection)transaction.Connection, (SQLiteTransaction)transaction);
            foreach ((Type _, string name, object value) in namedParams)
                command.Parameters.AddWithValue(name.StartsWith("@") ? name : "@" + name, value ?? DBNull.Value);
            return command;
        }

        protected override IDataReader ExecQuery(IDbTransaction transaction, string query, params (Type type, string name, object value)[] namedParams)
        {
            SQLiteCommand command = CreateCommand(transaction, query, namedParams);
            // Without a transaction the reader owns its connection and closes it with itself.
            return command.ExecuteReader(transaction == null ? CommandBehavior.CloseConnection : CommandBehavior.Default);
        }

        protected override int ExecNonQuery(IDbTransaction transaction, string query, params (Type type, string name, object value)[] namedParams)
        {
            using (SQLiteCommand command = CreateCommand(transaction, query, namedParams))
            {
                try
                {
                    return command.ExecuteNonQuery();
                }
                finally
                {
                    if (transaction == null)
                        command.Connection.Dispose();
                }
            }
        }

        protected override object ExecScalar(IDbTransaction transaction, string query, params (Type type, string name, object value)[] namedParams)
        {
            using (SQLiteCommand command = CreateCommand(transaction, query, namedParams))
            {
                try
                {
                    return command.ExecuteScalar();
                }
                finally
                {
                    if (transaction == null)
                        command.Connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Inserts each row (its columns and values) into table; returns the rows inserted.
        /// </summary>
        protected override int BulkInsert(IDbTransaction transaction, string table, IEnumerable<(Type type, string param, dynamic val)[]> namedParams)
        {
            int count = 0;
            foreach ((Type type, string param, dynamic val)[] row in namedParams)
            {
                string columns = string.Join(", ", row.Select(v => v.param));
                string values = string.Join(", ", row.Select(v => "@" + v.param));
                count += ExecNonQuery(transaction, $"INSERT INTO {table} ({columns}) VALUES ({values})",
                    row.Select(v => (v.type, v.param, (object)v.val)).ToArray());
            }
            return count;
        }

        /// <summary>
        /// Opens a connection for the transaction; committing or rolling back leaves it to the
        /// caller, and disposing the transaction's connection closes it.
        /// </summary>
        protected override IDbTransaction BeginTransaction(string transactionName = null, IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        {
            // SQLite isolates serializably; the asked level is the floor it meets.
            return OpenConnection().BeginTransaction(IsolationLevel.Serializable);
        }
    }
}
