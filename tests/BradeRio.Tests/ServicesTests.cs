using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BradeRio;
using BradeRio.Services;
using Xunit;

namespace BradeRio.Tests
{
    /// <summary>
    /// Update check and collector exchange against an in-process HTTP server on 127.0.0.1. The
    /// URLs come from the shipped tenant_config.json with the port moved to the test's server.
    /// </summary>
    public class ServicesTests : IDisposable
    {
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, byte[]> served = new Dictionary<string, byte[]>();
        public readonly List<NameValueCollection> Uploads = new List<NameValueCollection>();
        readonly string root;

        public ServicesTests()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            root = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(root);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();

            Assert.True(Constants.cfg.cfg_loaded);
            Assert.StartsWith("http://127.0.0.1:", Constants.cfg.get_updates_url);
            Constants.cfg.get_updates_url = OnThisServer(Constants.cfg.get_updates_url);
            Constants.cfg.get_all_collectors_url = OnThisServer(Constants.cfg.get_all_collectors_url);
            Constants.cfg.can_download_file_url = OnThisServer(Constants.cfg.can_download_file_url);
            Constants.cfg.download_by_id_url = OnThisServer(Constants.cfg.download_by_id_url);
            Constants.cfg.upload_url = OnThisServer(Constants.cfg.upload_url);
        }

        string OnThisServer(string url) => System.Text.RegularExpressions.Regex.Replace(url, "^http://127\\.0\\.0\\.1:[0-9]+/", root);

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch { return; }
                string path = context.Request.Url.AbsolutePath;
                if (context.Request.HttpMethod == "POST")
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    var fields = new NameValueCollection();
                    foreach (string part in body.Split(new[] { "Content-Disposition: form-data; name=\"" }, StringSplitOptions.None))
                    {
                        int end = part.IndexOf("\";\r\n\r\n");
                        if (end > 0) fields[part.Substring(0, end)] = part.Substring(end + 6).Split('\r')[0];
                    }
                    lock (Uploads) Uploads.Add(fields);
                    served.TryGetValue("upload", out byte[] reply);
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                }
                else if (served.TryGetValue(path, out byte[] content))
                {
                    context.Response.OutputStream.Write(content, 0, content.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        void Serve(string path, string text) { served[path] = Encoding.UTF8.GetBytes(text); }

        string UpdatesXml(string version, string programVersion) =>
            "<?xml version=\"1.0\"?><SolleVio><Version>" + version + "</Version><SQLLocation>" + root +
            "coils.sqlite</SQLLocation><ProgramVersion>" + programVersion + "</ProgramVersion></SolleVio>";

        static decimal PriceOfKnownUser()
        {
            var handler = new Handler(Path.Combine(Bin, "coils.sqlite"));
            handler.Init("tester", Utils.CreateMD5("secret"));
            Assert.Equal(0, handler.ModelHandler.checkModel("H-WH-1095-603-70-01-18-19-02-RT2-ZN-DN15-X", CALCULATION_MODES.NORMAL));
            decimal price = handler.ModelHandler.calculatePrice(0.2, 18, 6.5);
            handler.DatabaseManager.disconnectFromDatabase();
            return price;
        }

        [Fact]
        public void UpdateCheckGatesPricesUntilNewerDatabaseIsDownloaded()
        {
            // The newer database holds a user with price multipliers.
            string newer = Path.Combine(Path.GetTempPath(), "coils-newer-" + Guid.NewGuid().ToString("N") + ".sqlite");
            File.Copy(Path.Combine(Bin, "coils.sqlite"), newer);
            using (var connection = new SQLiteConnection("Data Source=" + newer))
            {
                connection.Open();
                var insert = new SQLiteCommand("INSERT INTO PriceMultipliers VALUES (@user, @code, 9, 5, 4, 4.5, 0.2, 5, 12, 1.1, 1.2, 1.3, 2, 3, 1, 10, 20)", connection);
                insert.Parameters.AddWithValue("@user", "tester");
                insert.Parameters.AddWithValue("@code", Utils.CreateMD5("secret"));
                insert.ExecuteNonQuery();
            }
            SQLiteConnection.ClearAllPools();
            served["/coils.sqlite"] = File.ReadAllBytes(newer);
            File.Delete(newer);

            // update() replaces the shipped database and updates.xml beside the assembly; they are
            // put back afterwards.
            byte[] shippedDatabase = File.ReadAllBytes(Path.Combine(Bin, "coils.sqlite"));
            byte[] shippedUpdates = File.ReadAllBytes(Path.Combine(Bin, "updates.xml"));
            try
            {
                Serve("/updates.xml", UpdatesXml("1.0.1", "1.0.0.0"));
                var updates = new Updates();
                Assert.Equal(1, updates.checkForUpdates());
                Assert.False(Updates.allowPriceCalculation);

                updates.update();
                Assert.True(Updates.allowPriceCalculation);
                Assert.Equal(0, new Updates().checkForUpdates());
                Assert.True(PriceOfKnownUser() > 0);

                Serve("/updates.xml", UpdatesXml("1.0.1", "99.0.0.0"));
                Assert.Equal(2, new Updates().checkForUpdates());
                Assert.Equal(0m, PriceOfKnownUser());
            }
            finally
            {
                SQLiteConnection.ClearAllPools();
                File.WriteAllBytes(Path.Combine(Bin, "coils.sqlite"), shippedDatabase);
                File.WriteAllBytes(Path.Combine(Bin, "updates.xml"), shippedUpdates);
            }
        }

        [Fact]
        public void UpdateCheckWithoutProgramVersionAnswersUpToDate()
        {
            Serve("/updates.xml", "<?xml version=\"1.0\"?><SolleVio><Version>1.0.0</Version></SolleVio>");
            Assert.Equal(0, new Updates().checkForUpdates());
        }

        [Fact]
        public void CollectorsAreListedStoredDownloadedAndUploaded()
        {
            Serve("/collectors", "[{\"id\": 7, \"rows\": 3, \"flowcycles\": 6, \"connection_type\": \"T\", \"connection_dn\": \"DN25\", \"air_removal_type\": \"X\", \"tubes_in_row\": 18, \"collector_e\": 40, \"collector_f\": 38, \"collector_g\": 48, \"collector_air_removal_in\": 30, \"collector_air_in\": 570, \"collector_air_removal_out\": 30, \"collector_air_out\": 570}]");
            Serve("/collectors/files/7", "[{\"id\": 71, \"filetype\": \"KOLEKTOR\"}]");
            Serve("/collectors/download/71", "0\nSECTION\n0\nEOF\n");
            Serve("upload", "{\"status\": \"ok\"}");

            var handler = new Handler(Path.Combine(Bin, "coils.sqlite"));
            handler.Init("", "");
            CollectorService service = handler.GetCollectorService();

            List<CollectorObject> collectors = service.GetAllCollectors();
            Assert.Single(collectors);
            handler.DatabaseManager.ClearCollectorTable();
            handler.DatabaseManager.InsertCollectors(collectors);
            CollectorObject stored = service.GetCollector(3, 6, "T", "DN25", 18, "X");
            Assert.Equal(7, stored.id);
            Assert.Equal(570, stored.collector_air_in);

            string folder = Path.Combine(Path.GetTempPath(), "collector-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            service.DownloadCollectorFile(7, folder);
            string file = Path.Combine(folder, "KOLEKTOR.dxf");
            for (int i = 0; i < 50 && !(File.Exists(file) && new FileInfo(file).Length > 0); i++) Thread.Sleep(100);
            Assert.Contains("SECTION", File.ReadAllText(file));

            for (int i = 0; i < stored.files.Length; i++) stored.files[i] = file;
            Assert.Contains("ok", service.UploadCollector(stored, "api-key-1"));
            Assert.Equal("api-key-1", Uploads[0]["key"]);
            Assert.Equal("DN25", Uploads[0]["connection_dn"]);
            handler.DatabaseManager.disconnectFromDatabase();
            Directory.Delete(folder, true);
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
