/*
 * Runs a tray app that shows the service's matching events as balloon tips. Main loads the saved
 * notifications, builds the icon and its menu, and subscribes a listener. The listener's messages
 * are posted to the UI thread, and the message loop runs until Exit. RegisteredNotifications is
 * shared by the listener, which reads a copy on the service's threads, and by the configuration
 * dialog. It is written to disk after each Configure dialog and again at exit, before the channel
 * is unsubscribed and aborted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Calrafen.BuildLab.Core;
using Calrafen.BuildLab.Core.Model;
using Calrafen.BuildLab.Core.SubscriptionService;

namespace Calrafen.BuildLab.NotifyClient
{
  /// <summary>
  /// The tray application: an icon with Configure and Exit, and a balloon tip for each event of
  /// the service that a registered notification matches.
  /// </summary>
  public static class Program
  {
    #region Variables
    /// <summary>
    /// LoadNotifications replaces the whole list instead of filling it, so code must not keep the
    /// old instance across that call.
    /// </summary>
    public static List<Notification> RegisteredNotifications = new List<Notification>();

    // The registered notifications are kept between runs in this file
    static readonly string NotificationsFile = Path.Combine(
      Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Calrafen BuildLab"), "notifications.xml");

    static NotifyIcon _icon;
    /// <summary>
    /// Set only while the dialog is shown and cleared in the finally block, so a second Configure
    /// click activates the open dialog instead of opening another.
    /// </summary>
    static ConfigForm _configForm;
    #endregion Variables

    [STAThread]
    static void Main()
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      // Loaded before subscribing, so the first forwarded event is matched against the saved
      // notifications.
      LoadNotifications();

      ContextMenuStrip menu = new ContextMenuStrip();
      menu.Items.Add("Configure", null, Configure_Click);
      menu.Items.Add("Exit", null, delegate { Application.Exit(); });
      _icon = new NotifyIcon();
      _icon.Icon = SystemIcons.Information;
      _icon.Text = "Calrafen BuildLab notifications";
      _icon.ContextMenuStrip = menu;
      _icon.Visible = true;

      // The service calls the listener on its own threads: the balloon tips are shown on this one
      SynchronizationContext ui = new WindowsFormsSynchronizationContext();
      NotificationListener listener = new NotificationListener();
      // Post queues the balloon tip and returns, so the service's callback thread never waits on
      // the UI thread.
      listener.NotificationReceived += message => ui.Post(delegate { ShowBalloonTip(message, ToolTipIcon.Info); }, null);
      ISubscriptionService subscription = null;
      try
      {
        subscription = listener.Subscribe();
      }
      catch (Exception ex)
      {
        // A failed subscription leaves subscription null, and the app keeps running with only
        // Configure and Exit working.
        ShowBalloonTip("Could not subscribe to " + NotificationListener.ServiceAddress + ": " + ex.Message, ToolTipIcon.Error);
      }

      // Runs without a main form, so only Application.Exit from the menu ends the loop.
      Application.Run();

      SaveNotifications();
      if (subscription != null)
      {
        try
        {
          subscription.Unsubscribe();
        }
        catch (Exception)
        {
          // The service is gone already
        }
        // Aborted rather than closed: closing a duplex channel waits a minute on Mono
        ((ICommunicationObject)subscription).Abort();
      }
      _icon.Visible = false;
      _icon.Dispose();
    }

    #region Private Methods
    static void ShowBalloonTip(string message, ToolTipIcon icon)
    {
      _icon.ShowBalloonTip(10000, "Calrafen BuildLab", message, icon);
    }

    static void Configure_Click(object sender, EventArgs e)
    {
      if (_configForm != null)
      {
        _configForm.Activate();
        return;
      }

      List<TeamProject> projects;
      try
      {
        projects = LoadTeamProjects();
      }
      catch (Exception ex)
      {
        MessageBox.Show("Could not read the team projects from " + NotificationListener.ServiceAddress + ": " + ex.Message,
          "Calrafen BuildLab", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }

      _configForm = new ConfigForm(projects);
      try
      {
        _configForm.ShowDialog();
      }
      finally
      {
        _configForm.Dispose();
        _configForm = null;
      }
      // Runs however the dialog was closed, OK or cancel.
      SaveNotifications();
    }

    /// <summary>
    /// The team projects with their build types, from the service's build types of every team
    /// project.
    /// </summary>
    static List<TeamProject> LoadTeamProjects()
    {
      ChannelFactory<IBuildTypeAdministration> factory = new ChannelFactory<IBuildTypeAdministration>(
        new NetTcpBinding(SecurityMode.None, false), NotificationListener.ServiceAddress);
      try
      {
        IBuildTypeAdministration proxy = factory.CreateChannel();
        ((ICommunicationObject)proxy).Open();
        // Sorted by team project name, so the dialog lists projects in name order; build types
        // "B/x", "A/y" and "A/z" give A with y and z, then B with x.
        SortedDictionary<string, TeamProject> projects = new SortedDictionary<string, TeamProject>();
        foreach (BuildType buildType in proxy.ListBuildTypes(""))
        {
          TeamProject project;
          if (!projects.TryGetValue(buildType.TeamProjectName, out project))
          {
            project = new TeamProject(buildType.TeamProjectName);
            projects.Add(project.Name, project);
          }
          // The indexer overwrites a repeated build type name instead of throwing.
          project.BuildTypes[buildType.Name] = buildType;
        }
        factory.Close();
        return new List<TeamProject>(projects.Values);
      }
      catch (Exception)
      {
        factory.Abort();
        // Rethrown to Configure_Click, which shows it in a message box.
        throw;
      }
    }

    static void LoadNotifications()
    {
      // On a first run there is no file, so the list stays empty.
      if (!File.Exists(NotificationsFile))
        return;
      using (FileStream stream = File.OpenRead(NotificationsFile))
      {
        RegisteredNotifications = (List<Notification>)new XmlSerializer(typeof(List<Notification>)).Deserialize(stream);
      }
    }

    static void SaveNotifications()
    {
      // Creates the application data folder if needed, and File.Create overwrites any earlier
      // file.
      Directory.CreateDirectory(Path.GetDirectoryName(NotificationsFile));
      using (FileStream stream = File.Create(NotificationsFile))
      {
        new XmlSerializer(typeof(List<Notification>)).Serialize(stream, RegisteredNotifications);
      }
    }
    #endregion Private Methods
  }
}
