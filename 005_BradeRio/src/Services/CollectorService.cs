/*
 * Moves collector records between a local SQLite table, a remote HTTP service and local files.
 * GetCollector reads one row through the DatabaseManager taken from the handler. GetAllCollectors,
 * DownloadCollectorFile and UploadCollector call URLs from Constants.cfg through Get or the
 * multipart uploader, and each returns an empty list or null when SERVICE_ENABLED is false. A
 * CollectorObject's files array is indexed by the filestypes enum, and the uploader names each
 * file part after the enum member at that index.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Text;

namespace BradeRio.Services
{
    /// <summary>
    /// The property names double as the form field names sent by UploadCollector.
    /// </summary>
    public class CollectorObject
    {
        public int id { get; set; }
        public int rows { get; set; }
        public int flowcycles { get; set; }

        public string connection_type { get; set; }
        public string connection_dn { get; set; }
        public string air_removal_type { get; set; }
        public int tubes_in_row { get; set; }
        public double collector_e { get; set; }
        public double collector_f { get; set; }
        public double collector_g { get; set; }
        public double collector_air_removal_in { get; set; }
        public double collector_air_in { get; set; }
        public double collector_air_removal_out { get; set; }
        public double collector_air_out { get; set; }
        /// <summary>
        /// Holds one path per filestypes member; every slot is opened during upload, so each must
        /// hold a readable file path by then.
        /// </summary>
        public string[] files;

        public CollectorObject()
        {
            files = new string[Utils.GetEnumFieldCount<filestypes>()];
        }

        /// <summary>
        /// The last two placeholders are left unquoted so that SQLite evaluates strftime as a
        /// timestamp; single quotes in the text values are doubled so they stay inside their literals.
        /// </summary>
        public string ToSQLString()
        {
            // Yields one parenthesised tuple of sixteen values for a VALUES list. Numbers are
            // quoted too, and a null text field becomes the empty literal ''.
            return string.Format(
                   " ('{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}', '{8}', '{9}', '{10}', '{11}', '{12}', '{13}', {14}, {15})",
                                        id,
                                        rows,
                                        flowcycles,
                                        connection_type?.Replace("'", "''"),
                                        connection_dn?.Replace("'", "''"),
                                        air_removal_type?.Replace("'", "''"),
                                        tubes_in_row,
                                        collector_e,
                                        collector_f,
                                        collector_g,
                                        collector_air_removal_in,
                                        collector_air_in,
                                        collector_air_removal_out,
                                        collector_air_out,
                                        "strftime('%Y-%m-%d %H-%M','now')",
                                        "strftime('%Y-%m-%d %H-%M','now')");
        }
    }

    public class CollectorService
    {
        private List<CollectorObject> collector_cache;
        private DatabaseManager db;
        private double update_interval_in_mins = 5;
        private bool SERVICE_ENABLED = true;

        /// <summary>
        /// Without a handler, db stays null, so GetCollector only works on an instance built with
        /// one; the remote methods never touch db.
        /// </summary>
        public CollectorService(Handler handler = null)
        {
            if (handler != null)
            {
                db = handler.DatabaseManager;
            }
        }

        public List<CollectorObject> GetAllCollectors()
        {
            if (!SERVICE_ENABLED)
            {
                return new List<CollectorObject>();
            }

            // Get returns the body even for error status codes, so an error reply is handed to the
            // deserializer as if it were data.
            string allData = Get(Constants.cfg.get_all_collectors_url);
            List<CollectorObject> all_collectors = JsonConvert.DeserializeObject<List<CollectorObject>>(allData);
            return all_collectors;
        }

        public CollectorObject GetCollector(int rows, int flowcycles, string collector_connection, string connection_dn, int tubes_in_row,  string air_removal_connection, string coil_material = "")
        {
            // The connection type id compared is the connection text with the coil material
            // appended, e.g. "X" and "ALZN" give "XALZN". Every value is compared as a quoted
            // literal.
            string query = string.Format("SELECT * FROM Collectors WHERE rows = '{0}' AND flowcycles = '{1}' AND connection_type_id = '{2}' AND connection_dn_id = '{3}' AND tubes_in_row = '{4}' AND air_removal_type_id = '{5}'",
                rows,
                flowcycles,
                (collector_connection + coil_material).Replace("'", "''"),
                connection_dn?.Replace("'", "''"),
                tubes_in_row,
                air_removal_connection?.Replace("'", "''"));
            SQLiteDataReader reader = db.ExecuteSQLCommand(query);

            // No match yields null rather than an exception, so callers must check the result.
            if (!reader.HasRows)
                return null;

            CollectorObject data = new CollectorObject();
            // Only the first matching row is read, and further matches are ignored.
            reader.Read();
            // Convert throws InvalidCastException if a column holds NULL.
            data.id = Convert.ToInt32(reader["id"]);
            data.rows = Convert.ToInt32(reader["rows"]);
            data.flowcycles = Convert.ToInt32(reader["flowcycles"]);
            data.connection_type = reader["connection_type_id"].ToString();
            data.connection_dn = reader["connection_dn_id"].ToString();
            data.air_removal_type = reader["air_removal_type_id"].ToString();
            data.tubes_in_row = Convert.ToInt32(reader["tubes_in_row"]);
            data.collector_e = Convert.ToDouble(reader["collector_e"]);
            data.collector_f = Convert.ToDouble(reader["collector_f"]);
            data.collector_g = Convert.ToDouble(reader["collector_g"]);
            data.collector_air_removal_in = Convert.ToDouble(reader["collector_air_removal_in"]);
            data.collector_air_in = Convert.ToDouble(reader["collector_air_in"]);
            data.collector_air_removal_out = Convert.ToDouble(reader["collector_air_removal_out"]);
            data.collector_air_out = Convert.ToDouble(reader["collector_air_out"]);
            return data;
        }

        public string DownloadCollectorFile(int id, string file_directory="")
        {
            if (!SERVICE_ENABLED)
            {
                return null;
            }

            // The id is appended directly to the base URL. The reply must be a JSON array of
            // objects, each with id and filetype fields; anything else makes Parse or the cast
            // throw.
            string responseString = Get(Constants.cfg.can_download_file_url + id);
            JArray all = JArray.Parse(responseString);
            if (all == null)
                return "Failed to download files!";

            foreach (JToken tmp_obj in all)
            {
                JObject line_obj = (JObject)tmp_obj;
                // Each file is saved as its filetype value plus .dxf, so two entries with the same
                // filetype write to the same path.
                string file_name = line_obj["filetype"] + ".dxf";
                // Names with characters not allowed in file names are skipped without notice, and
                // this also rules out path separators.
                if (file_name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    continue;
                using (var client = new WebClient())
                {
                    // With the default empty directory, Path.Combine returns just the file name,
                    // so files land in the current working directory.
                    string path = Path.Combine(file_directory, file_name);
                    // The download completes before the client is disposed; a failure throws.
                    client.DownloadFile(new Uri(Constants.cfg.download_by_id_url + line_obj["id"]), path);
                }
            }

            // Reached once every entry is handled, including when the array is empty.
            return "Succesfully downloaded files";
        }

        public string UploadCollector(CollectorObject collector, string api_key)
        {
            if (!SERVICE_ENABLED)
            {
                return null;
            }

            //These are the parameters for your form.
            System.Collections.Specialized.NameValueCollection formParameters = new
             System.Collections.Specialized.NameValueCollection();

            // The key goes first, followed by the collector values; id is not sent, and the files
            // travel as separate parts.
            formParameters.Add("key", api_key);
            formParameters.Add("rows", collector.rows.ToString());
            formParameters.Add("flowcycles", collector.flowcycles.ToString());
            formParameters.Add("connection_type", collector.connection_type);
            formParameters.Add("connection_dn", collector.connection_dn);
            formParameters.Add("air_removal_type", collector.air_removal_type);
            formParameters.Add("tubes_in_row", collector.tubes_in_row.ToString());
            // Doubles are formatted with the current culture, so the decimal separator follows the
            // machine's settings.
            formParameters.Add("collector_e", collector.collector_e.ToString());
            formParameters.Add("collector_f", collector.collector_f.ToString());
            formParameters.Add("collector_g", collector.collector_g.ToString());
            formParameters.Add("collector_air_removal_in", collector.collector_air_removal_in.ToString());
            formParameters.Add("collector_air_in", collector.collector_air_in.ToString());
            formParameters.Add("collector_air_removal_out", collector.collector_air_removal_out.ToString());
            formParameters.Add("collector_air_out", collector.collector_air_out.ToString());
            return UploadFilesToRemoteUrl(Constants.cfg.upload_url, collector.files, formParameters);
        }

        /// <summary>
        /// Returns the response body as text. On a WebException it returns the error response body
        /// instead, so callers cannot tell a failed status from content by the result.
        /// </summary>
        private string Get(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            try
            {
                using (Stream stream = request.GetResponse().GetResponseStream())
                {
                    return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                using (Stream stream = ex.Response.GetResponseStream())
                {
                    return new StreamReader(stream, Encoding.GetEncoding("utf-8")).ReadToEnd();
                }
            }
        }

        public static string UploadFilesToRemoteUrl(string url, string[] files, NameValueCollection formFields = null)
        {
            // The tick count in hex gives a boundary that differs between calls.
            string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.Method = "POST";
            request.KeepAlive = true;

            // The whole body is built in memory first so that its length is known for
            // ContentLength before the request stream opens.
            Stream memStream = new System.IO.MemoryStream();

            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
            byte[] endBoundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--");


            // Each field part carries its own leading CRLF and boundary line, so the body opens
            // with a blank line before the first boundary.
            string formdataTemplate = "\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";

            if (formFields != null)
            {
                foreach (string key in formFields.Keys)
                {
                    string formitem = string.Format(formdataTemplate, key, formFields[key]);
                    byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                    memStream.Write(formitembytes, 0, formitembytes.Length);
                }
            }

            string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n";

            // Part names come from casting the index to filestypes, so index 0 is named after the
            // member with value 0. The filename sent is the local path exactly as given.
            for (int i = 0; i < files.Length; i++)
            {
                memStream.Write(boundarybytes, 0, boundarybytes.Length);

                string header = string.Format(headerTemplate, ((filestypes)i).ToString(),  files[i]);
                byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);

                memStream.Write(headerbytes, 0, headerbytes.Length);

                // A missing or null path throws here, before anything is sent.
                using (FileStream fileStream = new FileStream(files[i], FileMode.Open, FileAccess.Read))
                {
                    byte[] buffer = new byte[1024];

                    int bytesRead = 0;

                    // Copies the file in chunks of up to 1024 bytes until Read returns 0.
                    while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        memStream.Write(buffer, 0, bytesRead);
                    }
                }
            }
            // The closing boundary ends with two dashes and has no trailing CRLF.
            memStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
            // Must be set before GetRequestStream, since the request then expects exactly this
            // many bytes.
            request.ContentLength = memStream.Length;

            using (Stream requestStream = request.GetRequestStream())
            {
                memStream.Position = 0;
                byte[] tempBuffer = new byte[memStream.Length];
                memStream.Read(tempBuffer, 0, tempBuffer.Length);
                memStream.Close();
                requestStream.Write(tempBuffer, 0, tempBuffer.Length);
            }

            using (WebResponse response = request.GetResponse())
            {
                // Unlike Get, a non-success status throws a WebException here rather than
                // returning the body.
                return new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
        }
    }
}
