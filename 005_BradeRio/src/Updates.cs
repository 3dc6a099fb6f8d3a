/*
 * Checks for newer program and data versions by reading an XML document from a configured URL and
 * a local updates.xml stored next to the SQLite library. It can then download a new coils.sqlite
 * and updates.xml into that folder. checkForUpdates must run before update, because only it fills
 * SQL_URL from the remote document; while SQL_URL is empty, update does nothing. The static
 * allowPriceCalculation flag is cleared when a newer version is found or a download fails, and set
 * again after a successful download.
 */
using System;
using System.Net;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Linq;

namespace BradeRio
{
    public class Updates
    {
        /// <summary>
        /// The folder of the SQLite assembly, ending in a separator so file names can be appended
        /// directly.
        /// </summary>
        private string DataBaseLocation = "";

        private string XMLAdress = Constants.cfg.get_updates_url;
        private string SQL_URL = "";

        /// <summary>
        /// Drops the file name by splitting on both separator kinds and replacing the last segment
        /// with nothing; for example, "dir/lib/X.dll" becomes "dir/lib/".
        /// </summary>
        public Updates()
        {
            string databasePath = typeof(System.Data.SQLite.SQLiteConnection).Assembly.Location;
            var splitter = databasePath.Split('\\', '/');
            string database = splitter.Last();
            this.DataBaseLocation = databasePath.Replace(database, "");
        }
        public static bool allowPriceCalculation = true;
        public static int updatechecks = 0;
        /// <summary>
        /// Returns -1 if either XML read fails, and 2 if the remote ProgramVersion is newer than
        /// this assembly. Otherwise it returns 0 when the remote data Version is not newer than the
        /// local one, and 1 when it is.
        /// </summary>
        public int checkForUpdates()
        {
            // Sets process-wide ServicePointManager options, so this check switches every later
            // request in the process to TLS 1.2.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            updatechecks++;
            string attribute = "";
            string newestVersion = "";
            string programVersion = "";
            string tekVersion = "";

            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(XMLAdress);
                reader.DtdProcessing = DtdProcessing.Ignore;

                reader.MoveToContent();

                // Only content under a root element named "SolleVio" is read. The last element
                // name seen is remembered, and the next text node is stored under it, so nesting
                // depth is ignored and a later element with the same name overwrites an earlier
                // value.
                if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "SolleVio"))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            attribute = reader.Name;
                        }
                        else
                        {
                            // Element names not handled in the switch are read past without
                            // effect.
                            if ((reader.NodeType == XmlNodeType.Text) && (reader.HasValue))
                            {
                                switch (attribute)
                                {
                                    case "Version":
                                        newestVersion = reader.Value;
                                        break;
                                    case "SQLLocation":
                                        SQL_URL = reader.Value;
                                        break;
                                    case "ProgramVersion":
                                        programVersion = reader.Value;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                reader.Close();
                return -1;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            // If the local file is missing, tekVersion stays empty and is treated as 0.0 below, so
            // any remote Version above 0.0 yields 1.
            try
            {
                if (File.Exists(DataBaseLocation + "updates.xml"))
                {
                    reader = new XmlTextReader(DataBaseLocation + "updates.xml");
                    reader.DtdProcessing = DtdProcessing.Ignore;
                    reader.MoveToContent();
                    if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "SolleVio"))
                    {
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                attribute = reader.Name;
                            }
                            else
                            {
                                if ((reader.NodeType == XmlNodeType.Text) && (reader.HasValue))
                                {
                                    {
                                        if (attribute == "Version")
                                        {
                                            tekVersion = reader.Value;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                reader.Close();
                return -1;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            var myVersion = Assembly.GetExecutingAssembly().GetName().Version;
            Version version = string.IsNullOrEmpty(programVersion) ? new Version(0, 0) : new Version(programVersion);
            Version newVersion = string.IsNullOrEmpty(newestVersion) ? new Version(0, 0) : new Version(newestVersion);
            Version tekversion = string.IsNullOrEmpty(tekVersion) ? new Version(0, 0) : new Version(tekVersion);
            // The program-version check comes first, so 2 is returned even when the data version
            // is also newer.
            if (version > myVersion)
            {
                Updates.allowPriceCalculation = false;
                return 2;
            }
            else if (newVersion <= tekversion)
            {
                return 0;
            }
            else
            {
                Updates.allowPriceCalculation = false;
                return 1;
            }
        }

        /// <summary>
        /// Works out the same folder again as a local variable and downloads into it. Any exception
        /// clears allowPriceCalculation.
        /// </summary>
        public void update()
        {
            try
            {
                string databasePath = typeof(System.Data.SQLite.SQLiteConnection).Assembly.Location;
                var splitter = databasePath.Split('\\', '/');
                string database = splitter.Last();
                string DataBaseLocation = databasePath.Replace(database, "");

                // SQL_URL stays empty until checkForUpdates has read an SQLLocation value, so
                // calling update first does nothing.
                if (SQL_URL != "")
                {
                    WebClient client = new WebClient();
                    client.DownloadFile(SQL_URL, DataBaseLocation + "coils.sqlite");
                    // The database is downloaded before updates.xml. If this second download
                    // fails, the new database is kept, the old version file remains, and the flag
                    // ends up false.
                    client.DownloadFile(XMLAdress, DataBaseLocation + "updates.xml");
                    Updates.allowPriceCalculation = true;
                }
            }
            catch (Exception)
            {
                Updates.allowPriceCalculation = false;
            }
        }
    }
}
