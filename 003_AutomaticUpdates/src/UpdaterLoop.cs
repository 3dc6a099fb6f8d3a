/*
 * Runs the update cycle on two timers. checkForUpdatesTimer checks for updates, downloads them and
 * hands over to the wait step, and waitForCloseTimer polls until the target programs are closed,
 * after which the patch and any self-update are applied. Each step stops its own timer first and
 * restarts it only when it wants another tick. Every exception ends in RestoreState, which resets
 * the engine and resumes checking, and each step writes its name to AutomaticUpdatesStatus.txt in
 * TempPath.
 */
using System;
using System.Xml.Linq;
using System.IO;
using System.Reflection;
using Timer = System.Timers.Timer;

namespace AutomaticUpdates {
  public class UpdaterLoop {
    private Timer checkForUpdatesTimer;
    private IUpdaterConfig settings;

    private Timer waitForCloseTimer;

    private IUpdaterEngine engine;

    public UpdaterLoop(IUpdaterEngine engine, IUpdaterConfig settings) {
      this.engine = engine;
      this.settings = settings;

      // The first check fires 5 seconds after Start; TryCheckForUpdates then sets the interval for
      // later checks.
      checkForUpdatesTimer = new Timer(5000);
      checkForUpdatesTimer.Elapsed += new System.Timers.ElapsedEventHandler(
        (sender, evt) => TryCheckForUpdates()
      );

      waitForCloseTimer = new Timer(5000);
      waitForCloseTimer.Elapsed += new System.Timers.ElapsedEventHandler(
        (sender, evt) => TryWaitForProgramClose()
      );
    }

    public void Start() {
      checkForUpdatesTimer.Start();
      LogInfo(string.Format("{0} {1} started", Assembly.GetExecutingAssembly().GetName().Name, Assembly.GetExecutingAssembly().GetName().Version));
      settings.CleanUp();
    }

    public void Stop() {
      checkForUpdatesTimer.Stop();
      waitForCloseTimer.Stop();
    }

    /// <summary>
    /// Called after errors, after a missing file and after every applied patch: it stops both
    /// timers, clears the engine lists and resumes checking at the current interval.
    /// </summary>
    private void RestoreState() {
      Stop();
      engine.RestoreState();
      checkForUpdatesTimer.Start();
    }

    private void TryCheckForUpdates() {
      checkForUpdatesTimer.Stop();
      // The interval is read again on each check, so changes to the service config apply from the
      // next wait.
      checkForUpdatesTimer.Interval = GetWaitingInterval();

      try
      {
        WriteStatusFile("idle");

        switch (engine.CheckForUpdates())
        {
          case CheckForUpdateResult.NoUpdate:
            // Only this branch restarts the check timer; on the download path it stays stopped
            // until RestoreState restarts it.
            checkForUpdatesTimer.Start();
            break;
          case CheckForUpdateResult.UpdateExists:
            TryDownloadUpdates();
            break;
        }
      }
      catch (Exception e)
      {
        LogError("Error while checking for update: " + e.ToString());
        WriteStatusFile("error", e.Message);
        RestoreState();
      }
    }

    private void TryDownloadUpdates() {
      try {
        WriteStatusFile("downloading");
        engine.DownloadUpdates();

        // Called directly instead of waiting for waitForCloseTimer, so a patch can be applied
        // right after the download.
        TryWaitForProgramClose();
      }
      catch(Exception e) {
        LogError("Error while downloading: " + e.ToString());
        WriteStatusFile("error", e.Message);
        RestoreState();
      }
    }

    public void TryWaitForProgramClose() {
      waitForCloseTimer.Stop();

      try
      {
        WriteStatusFile("waiting");

        switch (engine.WaitForProgramClose())
        {
          // Both running-program results poll again every 5 seconds.
          case WaitForCloseResult.ZalnevexOn:
            waitForCloseTimer.Start();
            break;

          case WaitForCloseResult.FanSelectOn:
            waitForCloseTimer.Start();
            break;

          case WaitForCloseResult.MissingFile:
            RestoreState();
            break;

          case WaitForCloseResult.AllClear:
            TryApplyPatch();
            break;
        }
      }
      catch (Exception e)
      {
        LogError("Error while downloading: " + e.ToString());
        WriteStatusFile("error", e.Message);
        RestoreState();
      }
    }

    private void TryApplyPatch() {
      try {
        WriteStatusFile("updating");
        engine.ApplyPatch();

        // RestoreState restarts checking before the self-update; if a restart follows, Stop below
        // halts the timers again.
        RestoreState();
        WriteStatusFile("idle");

        // ApplyPatch may have staged a replacement updater delivered by the patch
        if(engine.ApplySelfUpdate()) {
          // No new cycle may start while net stop and net start replace the process.
          Stop();
          engine.RestartService();
        }
      }
      catch (Exception e) {
        LogError("Error while patching: " + e.ToString());
        WriteStatusFile("error", e.Message);
        RestoreState();
      }
    }

    /// <summary>
    /// Overwrites the file each time, so it holds only the latest step; the error overload adds the
    /// message on the following lines.
    /// </summary>
    private void WriteStatusFile(string status)
    {
      Directory.CreateDirectory(settings.TempPath);

      using (StreamWriter outputFile = new StreamWriter(
        Path.Combine(
          settings.TempPath,
          "AutomaticUpdatesStatus.txt"
        )))
      {
        outputFile.WriteLine(status);
      }
    }

    private void WriteStatusFile(string status, params string[] nextLines)
    {
      Directory.CreateDirectory(settings.TempPath);

      using (StreamWriter outputFile = new StreamWriter(
        Path.Combine(
          settings.TempPath,
          "AutomaticUpdatesStatus.txt"
        )))
      {
        outputFile.WriteLine(status);
        foreach(string line in nextLines){
          outputFile.WriteLine(line);
        }
      }
    }

    /// <summary>
    /// Reads waitinginterval from the config element of ServiceConfigXml. Values outside 10000 to
    /// 600000 ms, non-numbers, a missing file or a load error give 300000 ms. E.g. 60000 means one
    /// check a minute, while 5000 falls back to 300000.
    /// </summary>
    private int GetWaitingInterval()
    {
      int defaultInterval = 300000; // milliseconds

      if (!File.Exists(settings.ServiceConfigXml))
      {
        return defaultInterval;
      }

      try
      {
        XDocument Xml = XDocument.Load(settings.ServiceConfigXml);
        XElement config = Xml.Root.Element("config");
        string interval = config.Attribute("waitinginterval").Value;

        if(Int32.TryParse(interval, out int waiting)) {
          if (waiting >= 10000 && waiting <= 600000)
          {
            return waiting; // milliseconds
          }
        }
      }
      catch (Exception e)
      {
        settings.LogError("Error read config: " + e.ToString());
      }

      return defaultInterval;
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
  }
}
