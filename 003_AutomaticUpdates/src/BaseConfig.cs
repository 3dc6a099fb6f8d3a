/*
 * Abstract base for the updater's settings. Subclasses supply file locations, process names and
 * service identity, and this class derives the download and working folders from them. Log
 * messages go to the EventLog that the service assigns after construction, so that property must
 * be set before any logging method runs.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace AutomaticUpdates {
  public abstract class BaseConfig : IUpdaterConfig {
    public abstract string LocalXml { get; }
    public abstract string RemoteXml { get; }
    public abstract string ProxyXml { get; }
    public abstract string ServiceConfigXml { get; }
    public abstract string PostSetupBat { get; }

    public abstract string ServiceName { get; }
    public abstract string ExecutableName { get; }
    public abstract string FanSelectName { get; }
    public abstract string LogProgramName { get; }
    public abstract string ServiceDisplayName { get; }
    public abstract string ServiceDescription { get; }

    public abstract void CleanUp();

    public EventLog EventLog { get; set; }

    public virtual string DownloadPath(string sourceUri) {
      return Path.Combine(
        Path.GetTempPath(),
        Path.GetFileName(sourceUri)
      );
    }

    /// <summary>
    /// Working folder shared by the engine and the loop: the common application-data folder
    /// followed by ExecutableName, e.g. C:\ProgramData\&lt;ExecutableName&gt;.
    /// </summary>
    public virtual string TempPath {
      get {
        return Path.Combine(
          Environment.GetFolderPath(
            Environment.SpecialFolder.CommonApplicationData
          ),
          ExecutableName
        );
      }
    }

    public virtual void LogError(string msg) {
      EventLog.WriteEntry(msg, EventLogEntryType.Error);
    }

    public virtual void LogInfo(string msg) {
      EventLog.WriteEntry(msg, EventLogEntryType.Information);
    }

    public virtual void LogWarn(string msg) {
      EventLog.WriteEntry(msg, EventLogEntryType.Warning);
    }
  }
}
