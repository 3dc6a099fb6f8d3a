/*
 * Does the work of each update cycle for UpdaterLoop. It compares the local and remote version
 * lists to find patch URLs, downloads each archive and checks its checksum, and waits until the
 * target programs are closed. It then extracts each archive with 7za.exe over the program folder
 * and swaps in a new updater executable when a patch delivers one. pendingUpdates and readyUpdates
 * carry state between calls, so the order is CheckForUpdates, DownloadUpdates,
 * WaitForProgramClose, ApplyPatch, ApplySelfUpdate, and RestoreState clears both lists between
 * cycles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace AutomaticUpdates {
  public enum CheckForUpdateResult {
    NoUpdate,
    UpdateExists
  }

  public enum DownloadResult {
    Success,
    Error
  }

  public class UpdaterEngine : IUpdaterEngine {
    public readonly IUpdaterConfig settings;

    /// <summary>
    /// Used for patch and checksum downloads, so the proxy set in the constructor applies to them;
    /// the version lists are loaded by XDocument.Load and do not go through this client.
    /// </summary>
    private WebClient WebClient;

    private string SelfExeName {
      get {
        return Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
      }
    }

    private string SelfDir {
      get {
        return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      }
    }

    private string SelfExePath {
      get {
        return Path.Combine(SelfDir, SelfExeName + ".exe");
      }
    }

    private string SelfOldExePath {
      get {
        return Path.Combine(SelfDir, SelfExeName + ".oldexe");
      }
    }

    /// <summary>
    /// The staged replacement lives in TempPath rather than in TempPath\tmp, so deleting the
    /// extraction folder leaves it in place for ApplySelfUpdate.
    /// </summary>
    private string PendingSelfExePath {
      get {
        return Path.Combine(settings.TempPath, SelfExeName + ".new");
      }
    }

    /// <summary>
    /// Remote URLs not yet on disk with a valid checksum; DownloadUpdates removes each URL once its
    /// archive is verified.
    /// </summary>
    public List<string> pendingUpdates = new List<string>();
    /// <summary>
    /// Local paths of verified archives, in remote-list order; ApplyPatch processes them in this
    /// order.
    /// </summary>
    public List<string> readyUpdates = new List<string>();

    /// <summary>
    /// These flags log each running-program warning once instead of on every poll; RestoreState
    /// resets ProgramRunningLogged.
    /// </summary>
    private bool ProgramRunningLogged = false;
    private bool FanSelectRunningLogged = false;

    public UpdaterEngine(IUpdaterConfig settings) {
      this.settings = settings;

      WebClient = new WebClient();

      ProxyData data;

      if(ReadProxyConfigXml(out data)) {
        WebProxy webproxy = new WebProxy(string.Format("{0}:{1}", data.IP, data.Port));

        if(data.UseAuth) {
          webproxy.UseDefaultCredentials = false;
          webproxy.Credentials = new NetworkCredential(data.Username, data.Password);
        }
        else {
          webproxy.UseDefaultCredentials = true;
        }

        WebClient.Proxy = webproxy;

        settings.LogInfo("Proxy started");
      }
    }

    /// <summary>
    /// Clears both lists so that the next CheckForUpdates reads the version files again, and
    /// removes leftover extraction output so the next extraction starts empty.
    /// </summary>
    public void RestoreState() {
      readyUpdates = new List<string>();
      pendingUpdates = new List<string>();
      ProgramRunningLogged = false;

      string tmpFolder = Path.Combine(settings.TempPath, "tmp");
      if(Directory.Exists(tmpFolder)) {
        DeleteFolderWorkaround(tmpFolder);
      }
    }

    public CheckForUpdateResult CheckForUpdates() {
      // The version lists are read only while pendingUpdates is empty; a non-empty list is reused
      // as is.
      if(pendingUpdates.Count == 0) {
        FindPendingUpdates();
      }

      if(pendingUpdates.Any()) {
        return CheckForUpdateResult.UpdateExists;
      }

      return CheckForUpdateResult.NoUpdate;
    }

    public void DownloadUpdates() {
      readyUpdates = new List<string>();

      // Iterates over a copy because verified URLs are removed from pendingUpdates inside the
      // loop.
      foreach(string url in pendingUpdates.ToList()) {
        string path = Path.Combine(settings.TempPath, Path.GetFileName(url));

        if(!File.Exists(path) || !ChecksumIsMatching(url, path)) {
          LogInfo("Downloading patch: " + url);
          WebClient.DownloadFile(url, path);

          // On a mismatch the file is deleted and the URL stays pending, so this archive is not
          // applied in the current cycle.
          if(!ChecksumIsMatching(url, path)) {
            LogError("Checksum mismatch for downloaded patch: " + url);
            File.Delete(path);
            continue;
          }

          readyUpdates.Add(path);
          pendingUpdates.Remove(url);
        }
        else {
          LogInfo("Patch exists: " + path);
          readyUpdates.Add(path);
          pendingUpdates.Remove(url);
        }
      }
    }

    /// <summary>
    /// Checks in order: an ExecutableName process running (reported only), then FanSelectName
    /// processes (killed first, reported only if any remain), then any ready archive missing from
    /// disk. AllClear is returned only when none of these applies.
    /// </summary>
    public WaitForCloseResult WaitForProgramClose() {
      if(IsZalnevexRunning()) {
        if(!ProgramRunningLogged) {
          LogWarn(settings.LogProgramName + " is running, update can not be applied");
          ProgramRunningLogged = true;
        }

        return WaitForCloseResult.ZalnevexOn;
      }

      // Kill does not wait for exit, so a process that is still shutting down is reported below
      // and the loop tries again on the next tick.
      KillFanSelect();

      if(IsFanSelectRunning())
      {
        if(!FanSelectRunningLogged)
        {
          LogWarn(settings.FanSelectName + " is running, update can not be applied");
          FanSelectRunningLogged = true;
        }

        return WaitForCloseResult.FanSelectOn;
      }

      // A deleted archive sends the loop to RestoreState; because the local list is unchanged, the
      // next check finds the same URL and downloads it again.
      foreach(string path in readyUpdates) {
        if(!File.Exists(path)) {
          LogWarn("Missing update files, restarting");

          return WaitForCloseResult.MissingFile;
        }
      }

      return WaitForCloseResult.AllClear;
    }

    /// <summary>
    /// Extracts each ready archive into TempPath\tmp. Only if it contains the main executable is
    /// its whole tree copied over the folder that holds LocalXml; then the archive is deleted and
    /// PostSetupBat is run and deleted. A failed or executable-less extraction is skipped, and its
    /// archive is kept.
    /// </summary>
    public void ApplyPatch() {
      // Each run starts with no staged updater; within the run, later archives are compared
      // against what earlier ones staged.
      DeletePendingSelfExe();

      foreach(string path in readyUpdates) {
        string tmpFolder = Path.Combine(settings.TempPath, "tmp");
        // The program folder is the directory that contains LocalXml, and 7za.exe and the main
        // executable are expected there.
        string vmFolder = Directory.GetParent(settings.LocalXml).FullName;

        string zipper = Path.Combine(vmFolder, "7za.exe");
        string vmExe = Path.Combine(vmFolder, settings.ExecutableName + ".exe");
        string postSetupBat = settings.PostSetupBat;
        string sourceVmExe = Path.Combine(tmpFolder, settings.ExecutableName + ".exe");

        Process proc = Process.Start(
          new ProcessStartInfo {
            FileName = zipper,
            Arguments = string.Format("x \"{0}\" -o\"{1}\" -y", path, tmpFolder),
            WindowStyle = ProcessWindowStyle.Hidden
          }
        );

        // Extraction must finish before the exit code and files are inspected. Codes 2, 7, 8 and
        // 255 abandon this archive and clear tmp, code 1 is logged as a warning but the output is
        // still used, and other codes proceed silently.
        proc.WaitForExit();

        // https://sevenzip.osdn.jp/chm/cmdline/exit_codes.htm
        if(proc.ExitCode == 2 || proc.ExitCode == 7 || proc.ExitCode == 8 || proc.ExitCode == 255) {
          LogError("7zip returned code: " + proc.ExitCode);
          if(Directory.Exists(tmpFolder)) {
            DeleteFolderWorkaround(tmpFolder);
          }
          continue;
        }
        else if(proc.ExitCode == 1) {
          LogWarn("7zip returned code: " + proc.ExitCode);
        }

        // The executable must sit at the root of tmp. It is copied first and then removed from
        // tmp, so the tree copy below does not copy it again.
        if(File.Exists(sourceVmExe)) {
          File.Copy(sourceVmExe, vmExe, true);
          File.Delete(sourceVmExe);
          // Runs before the tree copy so that updater executables in the archive are moved to
          // staging and deleted instead of being copied into the program folder.
          StageSelfExeFromPatch(tmpFolder);

          // Recreates the directory layout first, e.g. tmp\data\maps becomes <program
          // folder>\data\maps.
          string[] folders = Directory.GetDirectories(tmpFolder, "*", SearchOption.AllDirectories);

          foreach(string folder in folders) {
            Directory.CreateDirectory(folder.Replace(tmpFolder, vmFolder));
          }

          // The file that lands on LocalXml is copied last, and the stable OrderBy keeps the
          // others in their order. If an earlier copy fails, the local version list stays old and
          // the same patch is detected again in the next cycle.
          string localXmlPath = Path.GetFullPath(settings.LocalXml);
          var updatedFiles = Directory
            .GetFiles(tmpFolder, "*.*", SearchOption.AllDirectories)
            .Select(src => new {
              Source = src,
              Target = src.Replace(tmpFolder, vmFolder)
            })
            .OrderBy(c => string.Equals(c.Target, localXmlPath, StringComparison.OrdinalIgnoreCase) ? 1 : 0)
            .ToList();

          foreach(var copy in updatedFiles) {
            try {
              File.Copy(copy.Source, copy.Target, true);
            }
            catch(IOException e) {
              // Rethrowing ends ApplyPatch for all remaining archives; UpdaterLoop logs the error
              // and calls RestoreState, and the archive stays on disk for reuse.
              LogError("Cannot replace '" + copy.Target + "' (locked by another process?), update aborted and will be retried: " + e.Message);
              throw;
            }
          }
        }
        else {
          LogWarn("Update contains no executable, skipping: " + path);
          if(Directory.Exists(tmpFolder)) {
            DeleteFolderWorkaround(tmpFolder);
          }
          continue;
        }

        if(Directory.Exists(tmpFolder)) {
          DeleteFolderWorkaround(tmpFolder);
        }

        if(File.Exists(path)) {
          File.Delete(path);
        }

        // The archive name without its extension is logged as the version, e.g. 5.1.2.zip logs
        // v5.1.2.
        LogInfo(settings.LogProgramName + " v" + Path.GetFileNameWithoutExtension(path) + " update completed");

        // The script is run once and then deleted, so it runs again only if a later archive
        // delivers a new one; a null or missing path means no script.
        if(File.Exists(postSetupBat)) {
          Process postSetupProc = Process.Start(
            new ProcessStartInfo {
              FileName = postSetupBat
            }
          );

          postSetupProc.WaitForExit();
          File.Delete(postSetupBat);
        }
      }
    }

    /// <summary>
    /// Looks at the root of tmp for SelfExeName.new and SelfExeName.exe and stages the one with the
    /// highest file version, unless a strictly newer copy is already staged. Then it deletes both
    /// from tmp. A delivered .oldexe is deleted so it is not copied with the other files.
    /// </summary>
    private void StageSelfExeFromPatch(string tmpFolder) {
      string oldExeInPatch = Path.Combine(tmpFolder, SelfExeName + ".oldexe");
      if(File.Exists(oldExeInPatch)) {
        LogWarn("Patch contains " + Path.GetFileName(oldExeInPatch) + ", ignored");
        File.Delete(oldExeInPatch);
      }

      List<string> candidates = new[] { SelfExeName + ".new", SelfExeName + ".exe" }
        .Select(name => Path.Combine(tmpFolder, name))
        .Where(File.Exists)
        .ToList();

      if(!candidates.Any()) {
        return;
      }

      // If both .new and .exe are delivered, the newest one wins
      string best = candidates[0];
      // Ties keep the earlier candidate, so .new wins over .exe when versions are equal; an
      // unreadable version counts as 0.0.0.0.
      foreach(string candidate in candidates.Skip(1)) {
        if(GetFileVersion(candidate) > GetFileVersion(best)) {
          best = candidate;
        }
      }
      Version bestVersion = GetFileVersion(best);

      if(File.Exists(PendingSelfExePath) && GetFileVersion(PendingSelfExePath) > bestVersion) {
        LogInfo(string.Format(
          "Updater {0} in patch skipped, {1} already staged",
          bestVersion, GetFileVersion(PendingSelfExePath)
        ));
      }
      else {
        // TempPath may not exist yet, and File.Copy does not create folders.
        Directory.CreateDirectory(settings.TempPath);
        File.Copy(best, PendingSelfExePath, true);
        LogInfo(string.Format(
          "Updater {0} staged from {1}",
          bestVersion, Path.GetFileName(best)
        ));
      }

      foreach(string file in candidates) {
        File.Delete(file);
      }
    }

    /// <summary>
    /// Returns true only after the staged file has replaced the executable, and the caller must
    /// then restart the service. A running executable on Windows can be renamed but not
    /// overwritten, so the current one is moved aside instead of being overwritten.
    /// </summary>
    public bool ApplySelfUpdate() {
      if(!File.Exists(PendingSelfExePath)) {
        return false;
      }

      try {
        Version stagedVersion = GetFileVersion(PendingSelfExePath);
        Version currentVersion = GetFileVersion(SelfExePath);

        // Older staged copies are discarded. An equal version is discarded only when the MD5 also
        // matches, so a rebuilt file with the same version number still replaces the installed
        // one.
        if(stagedVersion < currentVersion) {
          LogWarn(string.Format(
            "Staged updater {0} is older than installed {1}, discarded",
            stagedVersion, currentVersion
          ));
          DeletePendingSelfExe();
          return false;
        }

        if(stagedVersion == currentVersion &&
          MakeMD5FromFile(PendingSelfExePath) == MakeMD5FromFile(SelfExePath)) {
          LogInfo(string.Format(
            "Staged updater {0} is identical to the installed one, discarded",
            stagedVersion
          ));
          DeletePendingSelfExe();
          return false;
        }

        // Keep the previous updater as a rollback copy with the .oldexe extension
        if(File.Exists(SelfOldExePath)) {
          File.Delete(SelfOldExePath);
        }

        File.Move(SelfExePath, SelfOldExePath);

        // If the second move fails, the original is moved back so an executable stays at
        // SelfExePath; the outer catch then deletes the staged copy.
        try {
          File.Move(PendingSelfExePath, SelfExePath);
        }
        catch(Exception) {
          File.Move(SelfOldExePath, SelfExePath);
          throw;
        }

        LogInfo(string.Format(
          "Updater {0} replaced by {1}, rollback copy kept as {2}.oldexe, service restart required",
          currentVersion, stagedVersion, SelfExeName
        ));
        return true;
      }
      catch(Exception e) {
        LogError("Updater self-update failed, installed updater left unchanged: " + e.ToString());
        DeletePendingSelfExe();
        return false;
      }
    }

    /// <summary>
    /// The stop and start are handed to a separate cmd process because the service is stopping
    /// itself; with '&amp;', net start runs whether or not net stop reports success.
    /// </summary>
    public void RestartService() {
      LogInfo("Restarting " + settings.ServiceName + " to activate the new updater");

      ProcessStartInfo psi = new ProcessStartInfo();
      psi.FileName = "CMD.exe";
      psi.Arguments = "/C net stop \"" + settings.ServiceName + "\" & net start \"" + settings.ServiceName + "\"";
      psi.WindowStyle = ProcessWindowStyle.Hidden;
      psi.UseShellExecute = false;
      psi.CreateNoWindow = true;
      Process.Start(psi);
    }

    private void DeletePendingSelfExe() {
      if(File.Exists(PendingSelfExePath)) {
        File.Delete(PendingSelfExePath);
      }
    }

    private Version GetFileVersion(string path) {
      try {
        FileVersionInfo info = FileVersionInfo.GetVersionInfo(path);
        return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
      }
      catch(Exception) {
        return new Version(0, 0, 0, 0);
      }
    }

    /// <summary>
    /// Collects the path attribute of the root's first version element and then of every element
    /// nested under it, in document order, e.g. &lt;version path="a"&gt;&lt;p
    /// path="b"/&gt;&lt;/version&gt; gives [a, b].
    /// </summary>
    private List<string> ReadVersionXml(string url) {
      List<string> pathList = new List<string>();

      XDocument Xml = XDocument.Load(url);
      XElement version = Xml.Root.Element("version");

      pathList.Add(
        version.Attribute("path").Value
      );

      foreach(XElement element in version.Descendants()) {
        pathList.Add(
          element.Attribute("path").Value
        );
      }

      return pathList;
    }

    /// <summary>
    /// Pending URLs are remote entries whose exact, case-sensitive string is not in the local list,
    /// and Except also drops duplicates. E.g. local [a, b] and remote [a, b, c] give [c].
    /// </summary>
    private void FindPendingUpdates() {
      List<string> localFiles = ReadVersionXml(settings.LocalXml);
      List<string> remoteFiles = ReadVersionXml(settings.RemoteXml);

      pendingUpdates = remoteFiles.Except(localFiles).ToList();
    }

    /// <summary>
    /// Expects the .md5 next to the patch URL in the layout "hash *name". Its first 34 characters
    /// are 32 hex digits plus " *", which is removed before a case-insensitive compare. A file of
    /// 34 characters or fewer, a download error or an unreadable local file all give false.
    /// </summary>
    private bool ChecksumIsMatching(string remoteUrl, string localFile) {
      string checksumUrl = remoteUrl + ".md5";

      try {
        bool result = true;

        String checksumFile = WebClient.DownloadString(checksumUrl);
        LogInfo("Validating checksum: " + checksumFile);

        if(checksumFile.Trim() == "" || checksumFile.Length <= 34) {
          LogInfo("Malformed checksum");
          return false;
        }

        string checksumAsString = checksumFile.Substring(0, 34);
        checksumAsString = checksumAsString.Replace(" *", "");

        string originalChecksum = MakeMD5FromFile(localFile);

        if(originalChecksum.ToLower() == checksumAsString.ToLower()) {
          result = true;
        }
        else {
          result = false;
        }

        LogInfo("Checksums validation result: " + result.ToString());
        return result;
      }
      catch(WebException e) {
        LogError("Cannot download checksum - unable to connect to proxy server: " + e.ToString());
      }
      catch(Exception e) {
        LogError("Checksums download failed: " + e.ToString());
      }

      return false;
    }

    /// <summary>
    /// Returns 32 lowercase hex digits, or an empty string if the file cannot be opened or read.
    /// </summary>
    private string MakeMD5FromFile(string filename) {
      try {
        using(var md5 = MD5.Create()) {
          using(var stream = File.OpenRead(filename)) {
            byte[] hash = md5.ComputeHash(stream);

            StringBuilder sb = new StringBuilder();

            for(int i = 0; i < hash.Length; i++) {
              sb.Append(hash[i].ToString("X2"));
            }

            return sb.ToString().ToLower();
          }
        }
      }
      catch(Exception) {
        return "";
      }
    }

    private void LogError(string Message) {
      settings.LogError(Message);
    }

    private void LogInfo(string Message) {
      settings.LogInfo(Message);
    }

    private void LogWarn(string Message) {
      settings.LogWarn(Message);
    }

    /// <summary>
    /// Matches processes listed under either the bare name or the name with .exe.
    /// </summary>
    private bool IsZalnevexRunning() {
      if(
        Process.GetProcessesByName(settings.ExecutableName).Count() > 0 ||
        Process.GetProcessesByName(settings.ExecutableName + ".exe").Count() > 0
      ) {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Terminates every matching process without waiting; any exception from Kill goes to
    /// TryWaitForProgramClose, which logs it and restores state.
    /// </summary>
    private void KillFanSelect()
    {
      foreach (Process proc in Process.GetProcessesByName(settings.FanSelectName))
      {
        proc.Kill();
      }

      foreach (Process proc in Process.GetProcessesByName(settings.FanSelectName + ".exe"))
      {
        proc.Kill();
      }
    }

    private bool IsFanSelectRunning()
    {
      if (
        Process.GetProcessesByName(settings.FanSelectName).Count() > 0 ||
        Process.GetProcessesByName(settings.FanSelectName + ".exe").Count() > 0
      )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Blocks until rmdir finishes so that the next extraction into the same folder does not
    /// overlap with the deletion.
    /// </summary>
    private void DeleteFolderWorkaround(string folder) {
      var removeTmpFolder = Process.Start(
        new ProcessStartInfo {
          FileName = "CMD.exe",
          Arguments = "/C rmdir \"" + folder + "\" /Q /S",
          WindowStyle = ProcessWindowStyle.Hidden
        }
      );

      removeTmpFolder.WaitForExit();
    }

    /// <summary>
    /// Expects the root children IP, Port, UseAuth, Username and Password. A non-numeric Port
    /// becomes 0, and UseAuth is true only for the exact text "true". A missing file, a missing
    /// element or a parse error returns false with default data.
    /// </summary>
    public bool ReadProxyConfigXml(out ProxyData data) {
      try {
        if(File.Exists(settings.ProxyXml)) {
          settings.LogInfo("Proxy file found = " + settings.ProxyXml);
          XDocument Xml = XDocument.Load(settings.ProxyXml);

          int port;
          Int32.TryParse(
            Xml.Root.Element("Port").Value,
            out port
          );

          string password = DecodeFromHex(
            Xml.Root.Element("Password").Value
          );

          data = new ProxyData {
            IP = Xml.Root.Element("IP").Value,
            Port = port,
            UseAuth = (Xml.Root.Element("UseAuth").Value == "true"),
            Username = Xml.Root.Element("Username").Value,
            Password = password
          };

          return true;
        }
      }
      catch(Exception e) {
        settings.LogError("Error parsing proxy config:" + e.ToString());
      }

      data = new ProxyData();
      return false;
    }

    /// <summary>
    /// Accepts hex with or without dashes. Each pair of digits becomes one byte read as ASCII, e.g.
    /// "41-42" gives "AB", and an odd trailing digit is ignored.
    /// </summary>
    private string DecodeFromHex(string hexString) {
      hexString = hexString.Replace("-", "");
      byte[] raw = new byte[hexString.Length / 2];

      for(int i = 0; i < raw.Length; i++) {
        raw[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
      }

      return Encoding.ASCII.GetString(raw);
    }
  }
}
