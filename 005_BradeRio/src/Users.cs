/*
 * Tracks one login at a time by checking that the username and user code pair exists in the
 * PriceMultipliers table. On success it stores the credentials, and Logout clears them.
 */
using BradeRio.Calculations;
using System;
using System.Data.SQLite;

namespace BradeRio
{
    public class Users
    {
        private Handler Handler;
        public string username = "";
        public string password = "";
        public bool loggedin = false;

        public Users(Handler handler)
        {
            this.Handler = handler;
        }

        /// <summary>
        /// Does nothing while a user is logged in, so Logout must come first to switch users. Opens
        /// the database connection if it is not yet open. Null arguments are queried as empty
        /// strings.
        /// </summary>
        public void Login(string username, string password)
        {
            if (!loggedin)
            {
                if (this.Handler.DatabaseManager.sql_conn == null)
                {
                    this.Handler.DatabaseManager.connectToDatabasePassword();
                }
                SQLiteCommand command = new SQLiteCommand("SELECT Count(*) FROM 'PriceMultipliers' WHERE UserCode == @user_code" +
                    " AND Username == @username LIMIT '1';", this.Handler.DatabaseManager.sql_conn);
                command.Parameters.AddWithValue("@user_code", password ?? "");
                command.Parameters.AddWithValue("@username", username ?? "");
                // A failed check clears loggedin but keeps any previously stored username and
                // password.
                if (Convert.ToInt32(command.ExecuteScalar()) == 0)
                {
                    this.loggedin = false;
                    return;
                }
                this.loggedin = true;
                this.username = username;
                this.password = password;
            }
        }

        public bool isLoggedIn()
        {
            return this.loggedin;
        }

        /// <summary>
        /// Depends only on the stored username, not on loggedin; after Logout the name is empty, so
        /// this returns false.
        /// </summary>
        public bool IsAdmin()
        {
            if (username == "Test" || username == "Test2")
            {
                return true;
            }
            return false;
        }

        public void Logout()
        {
            this.loggedin = false;
            this.username = "";
            this.password = "";
        }
    }
}
