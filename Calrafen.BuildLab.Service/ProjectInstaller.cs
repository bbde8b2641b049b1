using System.Configuration.Install;
using System.ComponentModel;
using System.ServiceProcess;

namespace Calrafen.BuildLab.Service
{
	/// <summary>
	/// InstallUtil runs only installers marked RunInstaller(true).
	/// </summary>
	[RunInstaller(true)]
	public class ProjectInstaller : Installer
	{
		private IContainer components;
		private ServiceProcessInstaller serviceProcessInstaller1;
		private ServiceInstaller ServiceInstaller1;

		public ProjectInstaller() { InitializeComponent(); }

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// LocalSystem ignores Username and Password. ServiceName must match ServiceMain's.
		/// </summary>
		private void InitializeComponent()
		{
			this.serviceProcessInstaller1 = new ServiceProcessInstaller();
			this.ServiceInstaller1 = new ServiceInstaller();

			this.serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
			this.serviceProcessInstaller1.Password = null;
			this.serviceProcessInstaller1.Username = null;

			this.ServiceInstaller1.Description = "Continous Integration and Build Management for TFS";
			this.ServiceInstaller1.DisplayName = "TfsBuildLab";
			this.ServiceInstaller1.ServiceName = "TfsBuildLab";
			this.ServiceInstaller1.StartType = ServiceStartMode.Automatic;

			this.Installers.AddRange(new Installer[] { this.serviceProcessInstaller1, this.ServiceInstaller1 });

		}

	}
}
