/*
 * Lists the program-wide registered notifications in a read-only, single-row-select grid and lets
 * the user add or delete them. Add opens an AddNotification dialog given the constructor's
 * projects and appends its created notification on OK. Delete removes the entry whose ID matches
 * the selected row. After each change RefreshNotifications rebinds the grid to the shared list.
 * The Delete button is enabled by a cell click and disabled again after each deletion.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Calrafen.BuildLab.Core.Model;

namespace Calrafen.BuildLab.NotifyClient
{
  public partial class ConfigForm : Form
  {
    #region Variables
    /// <summary>
    /// Only passed on to the AddNotification dialog.
    /// </summary>
    List<TeamProject> _projects;
    #endregion Variables

    #region Constructor
    public ConfigForm(List<TeamProject> projects)
    {
      _projects = projects;
      InitializeComponent();
    }
    #endregion Constructor

    #region Private Methods
    private void ConfigForm_SizeChanged(object sender, EventArgs e)
    {
      // Close the form if the user minimizes it
      if (WindowState == FormWindowState.Minimized)
      {
        Close();
      }
    }

    private void ConfigForm_Load(object sender, EventArgs e)
    {
      // ID must stay the first column, because DeleteNotification_Click reads the selected row's
      // Cells[0] as the notification ID.
      NotificationGridView.Columns.Add("ID", "ID");
      NotificationGridView.Columns.Add("Project", "Project");
      NotificationGridView.Columns.Add("Type", "Type");
      NotificationGridView.Columns.Add("Data", "Data");
      NotificationGridView.Columns["ID"].DataPropertyName = "ID";
      NotificationGridView.Columns["ID"].Visible = false;
      NotificationGridView.Columns["Project"].DataPropertyName = "Project";
      NotificationGridView.Columns["Type"].DataPropertyName = "Type";
      NotificationGridView.Columns["Data"].DataPropertyName = "Data";
      NotificationGridView.AutoGenerateColumns = false;

      RefreshNotifications();
    }

    private void RefreshNotifications()
    {
      NotificationGridView.SuspendLayout();
      // Clearing first makes the later assignment a real change, so the grid rebinds even though
      // it is the same list object.
      NotificationGridView.DataSource = null;
      // The list's currency manager outlives the rebinding; Refresh brings its position back
      // within the list after a removal (Mono's grid fails on a position past the last row).
      ((CurrencyManager)NotificationGridView.BindingContext[Program.RegisteredNotifications]).Refresh();
      NotificationGridView.DataSource = Program.RegisteredNotifications;
      NotificationGridView.ResumeLayout();
    }

    private void AddNotification_Click(object sender, EventArgs e)
    {
      using (AddNotification addNotificationForm = new AddNotification(_projects))
      {
        if (addNotificationForm.ShowDialog() == DialogResult.OK)
        {
          Program.RegisteredNotifications.Add(addNotificationForm.CreatedNotification);
          RefreshNotifications();
        }
      }
    }

    private void DeleteNotification_Click(object sender, EventArgs e)
    {
      foreach (Notification notification in Program.RegisteredNotifications)
      {
        if (notification.ID.Equals(NotificationGridView.SelectedRows[0].Cells[0].Value))
        {
          Program.RegisteredNotifications.Remove(notification);
          // Leaving the loop right after Remove stops the enumeration from continuing over the
          // changed list.
          break;
        }
      }
      RefreshNotifications();
      DeleteNotification.Enabled = false;
    }

    private void NotificationGridView_CellClick(object sender, DataGridViewCellEventArgs e)
    {
      DeleteNotification.Enabled = true;
    }
    #endregion Private Methods
  }
}
