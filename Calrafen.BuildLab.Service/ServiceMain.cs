/*
 * Runs a BuildManager as a Windows service and forwards each control command from the service
 * manager to it. Start, stop, pause, resume and shutdown each call one manager method inside a try
 * block. Success writes an information entry to the event log, and failure writes an error entry
 * that includes the exception text. Only a start failure is rethrown.
 */
using System;
using System.ServiceProcess;
using System.ComponentModel;
using System.Diagnostics;
using Calrafen.BuildLab.Core;

namespace Calrafen.BuildLab.Service
{
	public class ServiceMain : ServiceBase
	{

		/// <summary>
		/// One manager instance is created with the service object and serves every command it
		/// receives.
		/// </summary>
		BuildManager buildManager = new BuildManager();
		private IContainer components;

		public ServiceMain() { InitializeComponent(); }

		private void WriteToEventLog(string message)
		{
			// The local time is put in front of the message.
			EventLog.WriteEntry("TfsBuildlab", string.Format("{0} {1}", DateTime.Now, message), EventLogEntryType.Information);
		}

		private void WriteToEventLog(string message, Exception exception)
		{
			EventLog.WriteEntry("TfsBuildlab", string.Format("{0} {1}: An exception occured ... {2}", DateTime.Now, message, exception.ToString()), EventLogEntryType.Error);
		}

		/// <summary>
		/// The exception is logged and thrown again, so the service manager reports that the
		/// service failed to start.
		/// </summary>
		protected override void OnStart(string[] args)
		{
			try
			{
				buildManager.Start();
				WriteToEventLog("TFSBuildLab service started");
			}
			catch (Exception ex)
			{
				WriteToEventLog("TFSBuildLab service failed to start", ex);
				throw;
			}
		}

		protected override void OnStop()
		{
			try
			{
				buildManager.Stop();
				WriteToEventLog("TFSBuildLab service stopped");
			}
			catch (Exception ex)
			{
				// The exception is not rethrown, so the stop request still completes.
				WriteToEventLog("TFSBuildLab service failed to stop", ex);

			}
		}

		protected override void OnPause()
		{
			try
			{
				buildManager.Pause();
				WriteToEventLog("TFSBuildLab service paused");
			}
			catch (Exception ex)
			{
				WriteToEventLog("TFSBuildLab service failed to pause", ex);
			}
		}

		protected override void OnContinue()
		{
			try
			{
				buildManager.Resume();
				WriteToEventLog("TFSBuildLab service resumed");
			}
			catch (Exception ex)
			{
				WriteToEventLog("TFSBuildLab service failed to resume", ex);
			}
		}

		/// <summary>
		/// Called at system shutdown only because CanShutdown is set; it stops the manager the same
		/// way OnStop does.
		/// </summary>
		protected override void OnShutdown()
		{
			try
			{
				buildManager.Stop();
				WriteToEventLog("TFSBuildLab service shutdown");
			}
			catch (Exception ex)
			{
				WriteToEventLog("TFSBuildLab service failed to shutdown", ex);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.AutoLog = false;
			this.CanPauseAndContinue = true;
			this.CanShutdown = true;
			this.ServiceName = "TfsBuildLab";
		}
	}
}
