/*
 * Holds one shared SQLite connection to a coils database and builds its connection strings. The
 * database file comes from DatabaseDirectory when that is set, otherwise from a file beside an
 * assembly. Connection strings come in plain, passworded, unencrypted-file and write variants, and
 * the password is always ABC followed by BBB. connectToDatabasePassword is the usual entry point:
 * it reuses an open connection, or picks the unencrypted or encrypted file and retries through the
 * Try methods. Encrypt, Decrypt, newEncrypt and setDataBasePassword add or remove the password
 * with ChangePassword. The query helpers run against sql_conn, so a connection must be opened
 * first.
 */
using BradeRio.Services;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace BradeRio
{
    public class DatabaseManager
    {
        /// <summary>
        /// Shared connection used by every query here and by PriceCalculator; null means not
        /// connected, and connectToDatabasePassword checks for that.
        /// </summary>
        public SQLiteConnection sql_conn;
        /// <summary>
        /// ABC and BBB are joined in this order to form the password in every passworded connection
        /// string and ChangePassword call.
        /// </summary>
        public String ABC = "<DB_PASSWORD_PART1>";
        public String BBB = "<DB_PASSWORD_PART2>";

        /// <summary>
        /// When non-empty, this is placed directly after "Data Source =", so it must be the full
        /// database file path, and it overrides the assembly-relative default.
        /// </summary>
        public String DatabaseDirectory = "";

        /// <summary>
        /// Retry counter shared by both Try methods; only a successful open resets it to 0.
        /// </summary>
        public int failedConnectionCount = 0;

        /// <summary>
        /// Runs the text exactly as given with no parameters, on sql_conn, which must already be
        /// open.
        /// </summary>
        public SQLiteDataReader ExecuteSQLCommand(string query)
        {
            return new SQLiteCommand(query, sql_conn).ExecuteReader();
        }
        /// <summary>
        /// Toggles encryption: if opening with the password works, the password is removed; if that
        /// throws, the file is opened without a password and the password is set.
        /// </summary>
        public void setDataBasePassword()
        {
            try
            {
                var connectionString = getDataBaseLocationPassword();
                SQLiteConnection connection = new SQLiteConnection(connectionString, true);
                connection.Open();
                connection.ChangePassword("");
                connection.Close();

            }
            catch
            {
                var connectionString = getDataBaseLocation();
                SQLiteConnection connection = new SQLiteConnection(connectionString, true);
                connection.Open();
                connection.ChangePassword(ABC + BBB);
                connection.Close();
            }


        }

        /// <summary>
        /// The folder comes from the SQLite library's location with the file name removed; for
        /// example "C:\app\System.Data.SQLite.dll" gives "C:\app\coils.sqlite".
        /// </summary>
        public String getDataBaseLocation()
        {
            if (DatabaseDirectory != "")
            {
                return "Data Source = " + DatabaseDirectory + "; Version = 3;";
            }


            String location = typeof(SQLiteConnection).Assembly.Location;
            String debugFile = location.Split('\\', '/').Last();

            String debugLocation = location.Replace(debugFile, "");

            return "Data Source = " + debugLocation + "coils.sqlite; Version = 3;";
        }

        /// <summary>
        /// The folder comes from the executing assembly's CodeBase URI, unescaped so that "%20"
        /// becomes a space, then "coils.sqlite" is appended.
        /// </summary>
        public String getDataBaseLocationPassword()
        {
            if (DatabaseDirectory != "")
            {
                return "Data Source = " + DatabaseDirectory + ";Version = 3; Pooling=true; Max Pool Size=100; Read Only=False; Password = " + ABC + BBB + ";";
            }
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            string path = Uri.UnescapeDataString(uri.Path);
            return "Data Source = " + System.IO.Path.GetDirectoryName(path) + System.IO.Path.DirectorySeparatorChar + "coils.sqlite; Version = 3; Pooling=true; Max Pool Size=100; Read Only=False; Password = " + ABC + BBB + ";";
        }

        /// <summary>
        /// Same as the passworded string but with no password, and it defaults to
        /// coils_UNENCRYPTED.sqlite instead of coils.sqlite.
        /// </summary>
        public String getDataBaseLocationNoPassword()
        {
            if (DatabaseDirectory != "")
            {
                return "Data Source = " + DatabaseDirectory + ";Version = 3; Pooling=true; Max Pool Size=100; Read Only=False;";
            }
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            string path = Uri.UnescapeDataString(uri.Path);
            return "Data Source = " + System.IO.Path.GetDirectoryName(path) + System.IO.Path.DirectorySeparatorChar + "coils_UNENCRYPTED.sqlite; Version = 3; Pooling=true; Max Pool Size=100; Read Only=False;";
        }

        /// <summary>
        /// Like getDataBaseLocationPassword but without "Read Only=False", and the folder comes
        /// from the SQLite library's location as in getDataBaseLocation.
        /// </summary>
        public String getDataBaseLocationPasswordWrite()
        {
            if (DatabaseDirectory != "")
            {
                return "Data Source = " + DatabaseDirectory + ";Version = 3; Pooling=true; Max Pool Size=100; Password = " + ABC + BBB + ";";
            }


            String location = typeof(SQLiteConnection).Assembly.Location;
            String debugFile = location.Split('\\', '/').Last();

            String debugLocation = location.Replace(debugFile, "");


            return "Data Source = " + debugLocation + "coils.sqlite; Version = 3; Pooling=true; Max Pool Size=100; Password = " + ABC + BBB + ";";
        }

        /// <summary>
        /// Opens without a password. Any exception is swallowed, so a failure only shows up later
        /// when sql_conn is used.
        /// </summary>
        public void connectToDatabase()
        {
            try
            {
                String connectionString = getDataBaseLocation();
                sql_conn = new SQLiteConnection(connectionString);
                sql_conn.Open();
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// On a SQLiteException, waits 5 ms and retries recursively. The counter goes from 0 to 5,
        /// so there are six attempts in all before it disconnects and returns false. Other
        /// exception types are not caught here.
        /// </summary>
        public Boolean TryConnectToDatabasePassword()
        {
            
            try
            {
                String connectionString = getDataBaseLocationPassword();

                sql_conn = new SQLiteConnection(connectionString);
                
                sql_conn.Open();
                failedConnectionCount = 0;
                
                }
            catch (SQLiteException e)
            {
                if (failedConnectionCount >= 5)
                {
                    // Nulls sql_conn so that the next connectToDatabasePassword call tries again
                    // instead of reusing a failed connection.
                    disconnectFromDatabase();
                    return false;
                }
                failedConnectionCount++;
                System.Threading.Thread.Sleep(5);
                return TryConnectToDatabasePassword();
            }

            return true;
        }

        /// <summary>
        /// Same retry scheme as TryConnectToDatabasePassword, but against the unencrypted file with
        /// no password.
        /// </summary>
        public Boolean TryConnectToDatabaseNoPassword()
        {
            try
            {
                String connectionString = getDataBaseLocationNoPassword();
                sql_conn = new SQLiteConnection(connectionString);
                
                sql_conn.Open();

                failedConnectionCount = 0;
            }
            catch (SQLiteException e)
            {
                if (failedConnectionCount >= 5)
                {
                    disconnectFromDatabase();
                    return false;
                }
                failedConnectionCount++;
                System.Threading.Thread.Sleep(5);
                return TryConnectToDatabaseNoPassword();
            }

            return true;
        }

        /// <summary>
        /// Returns at once if a connection object already exists. File.Exists uses a relative name,
        /// so it checks the current working directory. Throws when all retries fail.
        /// </summary>
        public void connectToDatabasePassword()
        {

            if (sql_conn != null)
            {
                return;
            }


            if (File.Exists("coils_UNENCRYPTED.sqlite"))
            {
                if (TryConnectToDatabaseNoPassword() == false)
                {
                    throw new Exception("CANT LOAD DATABASE");
                }
            }
            else
            {
                if (TryConnectToDatabasePassword() == false)
                {
                    throw new Exception("CANT LOAD DATABASE");
                }
            }
        }

        /// <summary>
        /// If sql_conn is already null, Close throws and the catch ignores it, so calling this with
        /// no connection changes nothing.
        /// </summary>
        public void disconnectFromDatabase()
        {
            try
            {
                sql_conn.Close();
                sql_conn = null;
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Opens with the password through the write string, then removes the password. sql_conn is
        /// left open on the now unencrypted file.
        /// </summary>
        public void Decrypt()
        {
            disconnectFromDatabase();
            String connectionString = getDataBaseLocationPasswordWrite();
            sql_conn = new SQLiteConnection(connectionString);

            sql_conn.Open();
            sql_conn.ChangePassword("");
        }

        /// <summary>
        /// Reopens without a password and sets ABC+BBB. If connectToDatabase failed, ChangePassword
        /// runs on an unopened connection and throws.
        /// </summary>
        public void Encrypt()
        {

            disconnectFromDatabase();
            connectToDatabase();
            sql_conn.ChangePassword(ABC + BBB);

        }

        /// <summary>
        /// Stores location in DatabaseDirectory, so every later connection string in this instance
        /// also points there.
        /// </summary>
        public void newEncrypt(String location, String password)
        {
            disconnectFromDatabase();
            DatabaseDirectory = location;
            connectToDatabase();
            sql_conn.ChangePassword(password);
        }



        /// <summary>
        /// Removes every row of the Collectors table.
        /// </summary>
        public void ClearCollectorTable()
        {
            ExecuteSQLCommand("DELETE FROM Collectors");
        }

        /// <summary>
        /// Builds one multi-row INSERT in which each ToSQLString result is one value tuple, so it
        /// must match the 16 listed columns in order. An empty list leaves nothing after VALUES,
        /// and SQLite rejects that statement.
        /// </summary>
        public void InsertCollectors(List<CollectorObject> collectors)
        {
            string query = @"INSERT INTO Collectors (id,
				rows,
				flowcycles,
				connection_type_id,
				connection_dn_id,
				air_removal_type_id,
				tubes_in_row,
				collector_e,
				collector_f,
				collector_g,
				collector_air_removal_in,
				collector_air_in,
				collector_air_removal_out,
				collector_air_out,
				created_on,
				last_edited_on
			) VALUES ";


            foreach (var collector in collectors) {
                query += collector.ToSQLString() + ",";

            }

            // Drops the comma added after the last tuple.
            query = query.TrimEnd(',');

            ExecuteSQLCommand(query);

        }
    }
}
