using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace QuareTro
{
    /// <summary>
    /// What the data managers over an ADO.NET provider share (SerializedDataManager over SQLite,
    /// SQLServerDataManager over SQL Server). Each query opens its own connection, so loaders may
    /// read in parallel; the commands of a transaction share the transaction's connection.
    /// </summary>
    public abstract class AdoDataManager : BaseDataManager
    {
        protected AdoDataManager(bool isDebugMode, bool useDbCache, bool useExternalDb, bool canSaveOnDb, ApplicationTypes applicationType,
            string dbPath, string dbName, string username, string password, string[] pluginsFolders)
            : base(isDebugMode, useDbCache, useExternalDb, canSaveOnDb, applicationType, dbPath, dbName, username, password, pluginsFolders ?? Array.Empty<string>())
        {
        }

        /// <summary>A new, closed connection of the provider.</summary>
        protected abstract DbConnection NewConnection();

        protected DbConnection OpenConnection()
        {
            DbConnection connection = NewConnection();
            connection.Open();
            return connection;
        }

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

        /// <summary>
        /// A command on the transaction's connection, or on a new connection when there is no
        /// transaction. Parameter names are given with or without the leading @.
        /// </summary>
        private DbCommand CreateCommand(IDbTransaction transaction, string query, IEnumerable<(Type type, string name, object value)> namedParams)
        {
            DbCommand command = (transaction == null ? OpenConnection() : (DbConnection)transaction.Connection).CreateCommand();
            command.CommandText = query;
            command.Transaction = (DbTransaction)transaction;
            foreach ((Type _, string name, object value) in namedParams)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = name.StartsWith("@") ? name : "@" + name;
                parameter.Value = value ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        protected override IDataReader ExecQuery(IDbTransaction transaction, string query, params (Type type, string name, object value)[] namedParams)
        {
            DbCommand command = CreateCommand(transaction, query, namedParams);
            // Without a transaction the reader owns its connection and closes it with itself.
            return command.ExecuteReader(transaction == null ? CommandBehavior.CloseConnection : CommandBehavior.Default);
        }

        protected override int ExecNonQuery(IDbTransaction transaction, string query, params (Type type, string name, object value)[] namedParams)
        {
            using (DbCommand command = CreateCommand(transaction, query, namedParams))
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
            using (DbCommand command = CreateCommand(transaction, query, namedParams))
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
    }
}
