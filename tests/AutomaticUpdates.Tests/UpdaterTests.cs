using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using AutomaticUpdates;
using Xunit;

/// <summary>
/// An install folder with its local manifest, a remote manifest and one patch served by an in-process
/// listener on 127.0.0.1, and the stand-ins CMD.exe (on PATH) and 7za.exe (in the install folder).
/// </summary>
public sealed class UpdateSite : IDisposable
{
    private static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs"));
    private readonly HttpListener listener = new HttpListener();
    public readonly Dictionary<string, byte[]> Served = new Dictionary<string, byte[]>();
    public readonly string Root = Path.Combine(Path.GetTempPath(), "au-" + Guid.NewGuid().ToString("N"));
    public readonly string Url;
    public readonly TestConfig Config;

    public UpdateSite()
    {
        if (!Environment.GetEnvironmentVariable("PATH").Contains(Stubs))
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Stubs, "CMD") + ":" + Environment.GetEnvironmentVariable("PATH"));
        int port = 20000 + new Random().Next(20000);
        Url = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(Url);
        listener.Start();
        listener.BeginGetContext(Serve, null);

        Config = new TestConfig(Root, Url + "remote.xml");
        Directory.CreateDirectory(Path.Combine(Root, "install"));
        File.Copy(Path.Combine(Stubs, "7za", "7za.exe"), Path.Combine(Root, "install", "7za.exe"));
        Process.Start("chmod", "+x " + Path.Combine(Root, "install", "7za.exe")).WaitForExit();
        File.WriteAllText(Config.LocalXml, Manifest("5.0.0"));
    }

    public string Manifest(params string[] versions) =>
        "<versions><version path=\"" + Url + versions[0] + ".7z\">" +
        string.Concat(versions.Skip(1).Select(v => "<patch path=\"" + Url + v + ".7z\"/>")) + "</version></versions>";

    /// <summary>Serves remote.xml and a patch (a .7z holding the program, a data file and the new local manifest) with its .md5.</summary>
    public void Publish(string version)
    {
        Served["remote.xml"] = System.Text.Encoding.UTF8.GetBytes(Manifest("5.0.0", version));
        var content = Path.Combine(Root, "patch-" + version);
        Directory.CreateDirectory(Path.Combine(content, "data"));
        File.WriteAllText(Path.Combine(content, Config.ExecutableName + ".exe"), "program " + version);
        File.WriteAllText(Path.Combine(content, "data", "readme.txt"), "version " + version);
        File.WriteAllText(Path.Combine(content, "version.xml"), Manifest("5.0.0", version));
        var archive = Path.Combine(Root, version + ".7z");
        Process.Start(new ProcessStartInfo("7za", "a \"" + archive + "\" .") { WorkingDirectory = content, UseShellExecute = false, RedirectStandardOutput = true }).WaitForExit();
        Served[version + ".7z"] = File.ReadAllBytes(archive);
        Served[version + ".7z.md5"] = System.Text.Encoding.ASCII.GetBytes(Md5(Served[version + ".7z"]) + " *" + version + ".7z\n");
    }

    public static string Md5(byte[] data) => string.Concat(MD5.Create().ComputeHash(data).Select(b => b.ToString("x2")));

    private void Serve(IAsyncResult request)
    {
        HttpListenerContext context;
        try
        {
            context = listener.EndGetContext(request);
            listener.BeginGetContext(Serve, null);
        }
        catch (Exception) { return; }
        var name = context.Request.Url.AbsolutePath.TrimStart('/');
        if (Served.TryGetValue(name, out var data))
            context.Response.OutputStream.Write(data, 0, data.Length);
        else
            context.Response.StatusCode = 404;
        context.Response.Close();
    }

    public void Dispose() => listener.Close();
}

/// <summary>The service's settings pointed at a made-up install folder and the local server; logs kept in memory.</summary>
public class TestConfig : BaseConfig
{
    private readonly string root, remote;
    public readonly List<string> Log = new List<string>();
    public TestConfig(string root, string remote) { this.root = root; this.remote = remote; }
    public override string LocalXml => Path.Combine(root, "install", "version.xml");
    public override string RemoteXml => remote;
    public override string ProxyXml => Path.Combine(root, "proxy.xml");
    public override string ServiceConfigXml => Path.Combine(root, "service.xml");
    public override string PostSetupBat => null;
    public override string ServiceName => "TestUpdates";
    public override string ExecutableName => "NoSuchProgram" + Path.GetFileName(root).Substring(3, 8);
    public override string FanSelectName => "NoSuchFanSelect" + Path.GetFileName(root).Substring(3, 8);
    public override string LogProgramName => "Test";
    public override string ServiceDisplayName => "TestUpdates";
    public override string ServiceDescription => "TestUpdates";
    public override string TempPath => Path.Combine(root, "temp");
    public override void CleanUp() { }
    public override void LogError(string msg) { lock (Log) Log.Add("error: " + msg); }
    public override void LogInfo(string msg) { lock (Log) Log.Add("info: " + msg); }
    public override void LogWarn(string msg) { lock (Log) Log.Add("warn: " + msg); }
}

/// <summary>The same settings with a temp folder whose name holds a space, as a user profile's often does.</summary>
public class SpacedTempConfig : TestConfig
{
    public SpacedTempConfig(string root, string remote) : base(root, remote) { }
    public override string TempPath => base.TempPath + " folder";
}

public class UpdaterTests
{
    private static string Status(TestConfig config)
    {
        var path = Path.Combine(config.TempPath, "AutomaticUpdatesStatus.txt");
        try { return File.Exists(path) ? File.ReadAllText(path).Trim() : ""; } catch (IOException) { return ""; }
    }

    [Fact]
    public void OneCycleDownloadsChecksAndUnpacksThePatch()
    {
        using (var site = new UpdateSite())
        {
            site.Publish("5.0.1");
            var loop = new UpdaterLoop(new UpdaterEngine(site.Config), site.Config);
            loop.Start();
            var readme = Path.Combine(site.Root, "install", "data", "readme.txt");
            for (int i = 0; i < 300 && !(File.Exists(readme) && Status(site.Config) == "idle"); i++)
                Thread.Sleep(100);
            loop.Stop();

            Assert.True(File.Exists(readme), Status(site.Config) + "\n" + string.Join("\n", site.Config.Log));
            Assert.Equal("version 5.0.1", File.ReadAllText(readme));
            Assert.Equal("program 5.0.1", File.ReadAllText(Path.Combine(site.Root, "install", site.Config.ExecutableName + ".exe")));
            Assert.Contains("5.0.1.7z", File.ReadAllText(site.Config.LocalXml));
            Assert.Equal("idle", Status(site.Config));
            Assert.False(Directory.Exists(Path.Combine(site.Config.TempPath, "tmp")));
            Assert.Equal(CheckForUpdateResult.NoUpdate, new UpdaterEngine(site.Config).CheckForUpdates());
        }
    }

    [Fact]
    public void NothingIsPendingWhenTheRemoteManifestListsNoNewPatch()
    {
        using (var site = new UpdateSite())
        {
            site.Served["remote.xml"] = File.ReadAllBytes(site.Config.LocalXml);
            Assert.Equal(CheckForUpdateResult.NoUpdate, new UpdaterEngine(site.Config).CheckForUpdates());
        }
    }

    [Fact]
    public void AStalePatchWhoseChecksumDoesNotMatchIsDownloadedAgain()
    {
        using (var site = new UpdateSite())
        {
            site.Publish("5.0.1");
            var engine = new UpdaterEngine(site.Config);
            Directory.CreateDirectory(site.Config.TempPath);
            var local = Path.Combine(site.Config.TempPath, "5.0.1.7z");
            File.WriteAllText(local, "a broken download");

            Assert.Equal(CheckForUpdateResult.UpdateExists, engine.CheckForUpdates());
            engine.DownloadUpdates();

            Assert.Equal(site.Served["5.0.1.7z"], File.ReadAllBytes(local));
            Assert.Contains(site.Config.Log, l => l == "info: Checksums validation result: False");
        }
    }

    [Fact]
    public void APatchIsUnpackedWhenTheTempFolderNameHoldsASpace()
    {
        using (var site = new UpdateSite())
        {
            site.Publish("5.0.1");
            var config = new SpacedTempConfig(site.Root, site.Url + "remote.xml");
            var engine = new UpdaterEngine(config);
            Directory.CreateDirectory(config.TempPath);

            Assert.Equal(CheckForUpdateResult.UpdateExists, engine.CheckForUpdates());
            engine.DownloadUpdates();
            engine.ApplyPatch();

            var readme = Path.Combine(site.Root, "install", "data", "readme.txt");
            Assert.True(File.Exists(readme), string.Join("\n", config.Log));
            Assert.Equal("version 5.0.1", File.ReadAllText(readme));
        }
    }

    [Fact]
    public void TheUpdateWaitsWhileTheProgramRuns()
    {
        using (var site = new UpdateSite())
        {
            // A copy of sleep under the program's (made-up) name stands for the running program.
            var program = Path.Combine(site.Root, site.Config.ExecutableName);
            File.Copy("/bin/sleep", program);
            Process.Start("chmod", "+x " + program).WaitForExit();
            var running = Process.Start(program, "30");
            try
            {
                Thread.Sleep(300);
                Assert.Equal(WaitForCloseResult.ZalnevexOn, new UpdaterEngine(site.Config).WaitForProgramClose());
            }
            finally { running.Kill(); running.WaitForExit(); }
            Assert.Equal(WaitForCloseResult.AllClear, new UpdaterEngine(site.Config).WaitForProgramClose());
        }
    }

    [Fact]
    public void TheProxySettingsFileIsRead()
    {
        using (var site = new UpdateSite())
        {
            File.WriteAllText(site.Config.ProxyXml,
                "<proxy><IP>http://127.0.0.1</IP><Port>3128</Port><UseAuth>true</UseAuth><Username>user</Username><Password>73-65-63-72-65-74</Password></proxy>");

            Assert.True(new UpdaterEngine(site.Config).ReadProxyConfigXml(out var data));
            Assert.Equal(("http://127.0.0.1", 3128, true, "user", "secret"), (data.IP, data.Port, data.UseAuth, data.Username, data.Password));
            Assert.Contains("info: Proxy started", site.Config.Log);
        }
    }
}
