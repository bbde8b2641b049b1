using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Calrafen.BuildLab.Core.Model;

namespace Calrafen.BuildLab.NotifyClient
{
  /// <summary>
  /// Asks for a new notification: its team project, its type and its data (a regular expression
  /// over the changed paths for check-ins, part of the title for builds).
  /// </summary>
  public partial class AddNotification : Form
  {
    #region Variables
    private Notification _createdNotification;
    #endregion Variables

    #region Constructor
    public AddNotification(List<TeamProject> projects)
    {
      InitializeComponent();
      foreach (TeamProject project in projects)
      {
        Project.Items.Add(project.Name);
      }
      foreach (NotificationType type in Enum.GetValues(typeof(NotificationType)))
      {
        Type.Items.Add(type);
      }
      if (Project.Items.Count > 0)
        Project.SelectedIndex = 0;
      Type.SelectedIndex = 0;
      // A notification needs a team project
      OK.Enabled = Project.Items.Count > 0;
    }
    #endregion Constructor

    #region Properties
    /// <summary>
    /// The notification made by OK; null until then.
    /// </summary>
    public Notification CreatedNotification
    {
      get { return _createdNotification; }
    }
    #endregion Properties

    #region Private Methods
    private void OK_Click(object sender, EventArgs e)
    {
      _createdNotification = new Notification(Guid.NewGuid().ToString(), (string)Project.SelectedItem, (NotificationType)Type.SelectedItem, Data.Text);
      DialogResult = DialogResult.OK;
      Close();
    }

    private void Cancel_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }
    #endregion Private Methods
  }
}
