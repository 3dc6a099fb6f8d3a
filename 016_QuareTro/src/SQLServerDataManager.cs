using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;

namespace QuareTro
{
    /// <summary>
    /// The data manager over the company's SQL Server database (BaseDataManager.Default with
    /// DefaultUseExternalDb). Each query opens its own connection; the commands of a transaction
    /// share the transaction's connection.
    /// </summary>
    public class SQLServerDataManager : BaseDataManager
    {
        private readonly string host;
        private readonly string database;

        public SQLServerDataManager(bool isDebugMode, bool useCaching, bool canSaveOnDb, ApplicationTypes applicationType,
            string username, string password, string host, string database, string[] pluginsFolders)
            : base(isDebugMode, useCaching, true, canSaveOnDb, applicationType, host, database, username, password, pluginsFolders ?? Array.Empty<string>())
        {
            this.host = host;
            this.database = database;
            if (!TestConnection())
                throw new IOException($"Unable to connect to the database {database} on {host}.");
        }

        public override string DbType => "SQLServer";

        public override string ConnectionString => new SqlConnectionStringBuilder
        {
            DataSource = host,
            InitialCatalog = database,
            UserID = Username,
            Password = Password,
        }.ConnectionString;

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

        private SqlConnection OpenConnection()
        {
            SqlConnection connection = new SqlConnection(ConnectionString);
            connection.Open();
            return connection;
        }

        private SqlCommand CreateCommand(IDbTransaction transaction, string query, IEnumerable<(Type type, string name, object value)> namedParams)
        {
            SqlCommand command = transaction == null
                ? new SqlCommand(query, OpenConnection())
                : new SqlCommand(query, (SqlConnection)transaction.Connection, (SqlTransaction)transaction);
            foreach ((Type _, string name, object value) in namedParams)
                command.Parameters.AddWithValue(name.StartsWith("@") ? name : "@" + name, value ?? DBNull.Value);
            return command;
        }

        protected override IDataReader ExecQuery(IDbTransaction transaction, string query, params (Type type, string name, object value)[] namedParams)
        {
            SqlCommand command = CreateCommand(transaction, query, namedParams);
            return command.ExecuteReader(transaction == null ? CommandBehavior.CloseConnection : CommandBehavior.Default);
        }

        protected override int ExecNonQuery(IDbTransaction transaction, string query, params (Type type, string name, object value)[] namedParams)
        {
            using (SqlCommand command = CreateCommand(transaction, query, namedParams))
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
            using (SqlCommand command = CreateCommand(transaction, query, namedParams))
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

        protected override IDbTransaction BeginTransaction(string transactionName = null, IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        {
            return OpenConnection().BeginTransaction(isolationLevel, transactionName);
        }
    }
}
