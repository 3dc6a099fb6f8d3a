/*
 * Installer that the install helper picks up; it registers the service to run as LocalSystem and
 * start automatically.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace AutomaticUpdates {
  [RunInstaller(true)]
  public class ProjectInstaller : Installer {
    private ServiceProcessInstaller serviceProcessInstaller1;
    private ServiceInstaller serviceInstaller1;
    private IContainer components = null;

    public ProjectInstaller() {
      InitializeComponent();
      // The literal values set in InitializeComponent are overwritten here, so the installed names
      // match the ServiceName the service itself reads from the same config.
      BaseConfig settings = UpdaterService.GetConfig();

      serviceInstaller1.ServiceName = settings.ServiceName;
      serviceInstaller1.Description = settings.ServiceDescription;
      serviceInstaller1.DisplayName = settings.ServiceDisplayName;
    }

    protected override void Dispose(bool disposing) {
      if(disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
      this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();

      this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
      this.serviceProcessInstaller1.Password = null;
      this.serviceProcessInstaller1.Username = null;

      this.serviceInstaller1.Description = "Automatic Updates";
      this.serviceInstaller1.DisplayName = "AutomaticUpdater";
      this.serviceInstaller1.ServiceName = "AutomaticUpdater";
      this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

      this.Installers.AddRange(new System.Configuration.Install.Installer[] {
        this.serviceProcessInstaller1,
        this.serviceInstaller1
      });
    }
  }
}
