/*
 * Runs as a Windows service, or, when started from an interactive session, installs or uninstalls
 * itself through the installer classes in this assembly.
 */
using System;
using System.ServiceProcess;
using System.Reflection;
using System.Configuration.Install;

namespace AutomaticUpdates {
  static class Program {
    static void Main(string[] args) {
			if(Environment.UserInteractive) {
				// Arguments are joined without separators, so only a single --install or
				// --uninstall argument matches, and any other interactive input does nothing.
				switch(string.Concat(args)) {
					case "--install":
            ManagedInstallerClass.InstallHelper(new string[] {
              Assembly.GetExecutingAssembly().Location
            });
						break;
					case "--uninstall":
            ManagedInstallerClass.InstallHelper(new string[] {
              "/u",
              Assembly.GetExecutingAssembly().Location
            });
						break;
				}
			}
			else {
        ServiceBase.Run(new UpdaterService());
      }
    }
  }
}
