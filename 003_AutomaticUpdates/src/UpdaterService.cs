/*
 * Windows service host. It builds the config, creates the event source and log if needed, hands
 * the EventLog to the config and wires an UpdaterEngine into an UpdaterLoop, and OnStart and
 * OnStop start and stop that loop.
 */
using System.ServiceProcess;
using System.Diagnostics;
using System.ComponentModel;
using System.Configuration.Install;

namespace AutomaticUpdates {
  public class UpdaterService : ServiceBase {
    private IContainer components = null;

    protected BaseConfig settings;
    protected UpdaterLoop updater;
    private EventLog eventLog;

    /// <summary>
    /// The single place that picks the concrete config; ProjectInstaller calls it too, so the
    /// installed names match the run-time ones.
    /// </summary>
    public static BaseConfig GetConfig() {
      return new ZalnevexConfig();
    }

    public UpdaterService() {
      InitializeComponent();

      settings = GetConfig();

      // E.g. ServiceName X gives the source XSource in the log XLog.
      string eventSourceName = string.Format(settings.ServiceName + "Source");
      string logName = string.Format(settings.ServiceName + "Log");

      if(!EventLog.SourceExists(eventSourceName)) {
        EventLog.CreateEventSource(eventSourceName, logName);
      }

      eventLog = new EventLog {
        Source = eventSourceName,
        Log = logName
      };

      settings.EventLog = eventLog;

      updater = new UpdaterLoop(
        new UpdaterEngine(settings),
        settings
      );

      // Overrides the name assigned in InitializeComponent.
      ServiceName = settings.ServiceName;
    }

    protected override void OnStart(string[] args) {
      updater.Start();
    }

    protected override void OnStop() {
      updater.Stop();
    }

    protected override void Dispose(bool disposing) {
      if(disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      eventLog = new EventLog();
      ((ISupportInitialize)(eventLog)).BeginInit();

      this.ServiceName = "ZalnevexAutomaticUpdates";

      ((ISupportInitialize)(eventLog)).EndInit();
    }
  }
}
