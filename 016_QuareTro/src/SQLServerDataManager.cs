using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;

namespace QuareTro
{
    /// <summary>
    /// The data manager over the company's SQL Server database (BaseDataManager.Default with
    /// DefaultUseExternalDb).
    /// </summary>
    public class SQLServerDataManager : AdoDataManager
    {
        private readonly string host;
        private readonly string database;

        public SQLServerDataManager(bool isDebugMode, bool useCaching, bool canSaveOnDb, ApplicationTypes applicationType,
            string username, string password, string host, string database, string[] pluginsFolders)
            : base(isDebugMode, useCaching, true, canSaveOnDb, applicationType, host, database, username, password, pluginsFolders)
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

        protected override DbConnection NewConnection() => new SqlConnection(ConnectionString);

        protected override IDbTransaction BeginTransaction(string transactionName = null, IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        {
            return ((SqlConnection)OpenConnection()).BeginTransaction(isolationLevel, transactionName);
        }
    }
}
