/*
 * Settings for one installed program. The version-list locations and the post-setup script come
 * from environment variables, with machine scope first and the process environment as fallback.
 * The proxy and service config files sit beside the entry executable, and the names are fixed.
 * CleanUp removes marker files from both the user temp folder and TempPath.
 */
using System;
using System.IO;
using System.Reflection;

namespace AutomaticUpdates {
  public class ZalnevexConfig : BaseConfig {
    public override string LocalXml {
      get {
        // Machine-scope variables are read from the machine environment on each call, and the
        // process-scope value is used only when no machine value exists.
        return Environment.GetEnvironmentVariable(
          "ZalnevexV5LocalXml",
          EnvironmentVariableTarget.Machine
        ) ?? Environment.GetEnvironmentVariable("ZalnevexV5LocalXml");
      }
    }

    public override string RemoteXml {
      get {
        return Environment.GetEnvironmentVariable(
          "ZalnevexV5RemoteXml",
          EnvironmentVariableTarget.Machine
        ) ?? Environment.GetEnvironmentVariable("ZalnevexV5RemoteXml");
      }
    }

    /// <summary>
    /// A null result means no post-setup script, because ApplyPatch checks File.Exists first.
    /// </summary>
    public override string PostSetupBat {
      get {
        return Environment.GetEnvironmentVariable(
          "ZalnevexV5PostSetupBat",
          EnvironmentVariableTarget.Machine
        ) ?? Environment.GetEnvironmentVariable("ZalnevexV5PostSetupBat");
      }
    }

    public override string ExecutableName {
      get { return "ZalnevexV5"; }
    }

    /// <summary>
    /// UpdaterEngine kills processes with this name before it patches.
    /// </summary>
    public override string FanSelectName
    {
      get { return "FANSelect"; }
    }

    public override string LogProgramName {
      get { return "Zalnevex"; }
    }

    /// <summary>
    /// Resolved from the entry assembly's folder, so proxy.xml has to sit beside the running
    /// executable.
    /// </summary>
    public override string ProxyXml {
      get {
        return Path.Combine(
          Path.GetDirectoryName(
            Assembly.GetEntryAssembly().Location
          ),
          "proxy.xml"
        );
      }
    }

    public override string ServiceConfigXml {
      get {
        return Path.Combine(
          Path.GetDirectoryName(
            Assembly.GetEntryAssembly().Location
          ),
          "ZalnevexAutomaticUpdates.xml"
        );
      }
    }

    public override string ServiceName {
      get { return "ZalnevexAutomaticUpdates"; }
    }

    public override string ServiceDisplayName {
      get { return "ZalnevexAutomaticUpdates"; }
    }

    public override string ServiceDescription {
      get { return "Zalnevex Automatic Updates"; }
    }

    /// <summary>
    /// Runs at each loop start; each marker is deleted only if it exists, so absent files are not
    /// an error.
    /// </summary>
    public override void CleanUp() {
      string legacyReadyFile = Path.Combine(Path.GetTempPath(), "ZalnevexUpdateReadyToInstall.txt");
      if(File.Exists(legacyReadyFile)) {
        File.Delete(legacyReadyFile);
      }

      string legacyNotificationFile = Path.Combine(Path.GetTempPath(), "ZalnevexUpdateNotification.txt");
      if(File.Exists(legacyNotificationFile)) {
        File.Delete(legacyNotificationFile);
      }

      string readyFile = Path.Combine(TempPath, "ZalnevexUpdateReadyToInstall.txt");
      if(File.Exists(readyFile)) {
        File.Delete(readyFile);
      }

      string notificationFile = Path.Combine(TempPath, "ZalnevexUpdateNotification.txt");
      if(File.Exists(notificationFile)) {
        File.Delete(notificationFile);
      }
    }
  }
}
