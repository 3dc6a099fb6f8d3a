using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace QuareTro
{
    /// <summary>
    /// The data manager over the local data file (an SQLite database, Resources/ELTERIA.db beside
    /// the engine).
    /// </summary>
    public class SerializedDataManager : AdoDataManager
    {
        public SerializedDataManager(bool isDebugMode, ApplicationTypes applicationType, string dbPath, string dbName, string[] pluginsFolders)
            : base(isDebugMode, false, false, false, applicationType, dbPath, dbName, null, null, pluginsFolders)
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

        protected override DbConnection NewConnection() => new SQLiteConnection(ConnectionString);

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
