/*
 * Registers the build service with Windows at install time: InitializeComponent creates a process
 * installer running as LocalSystem and an automatically started service installer, then adds both
 * to Installers so InstallUtil applies them together.
 */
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
		private ServiceInstaller serviceInstaller1;

		public ProjectInstaller() { InitializeComponent(); }

		protected override void Dispose(bool disposing)
		{
			// The components container is disposed only when disposing is true, meaning an
			// explicit Dispose call rather than a finalizer.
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
			this.serviceInstaller1 = new ServiceInstaller();

			this.serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
			this.serviceProcessInstaller1.Password = null;
			this.serviceProcessInstaller1.Username = null;

			this.serviceInstaller1.Description = "Continous Integration and Build Management for TFS";
			this.serviceInstaller1.DisplayName = "TfsBuildLab";
			this.serviceInstaller1.ServiceName = "TfsBuildLab";
			this.serviceInstaller1.StartType = ServiceStartMode.Automatic;

			this.Installers.AddRange(new Installer[] { this.serviceProcessInstaller1, this.serviceInstaller1 });

		}

	}
}
