/*
 * Edits an existing trigger or creates a new one for one build type of a team project, through the
 * trigger and build type services. On load it fills the type list, builds the parameter and server
 * grids and binds the parameters of the loaded build type; in edit mode it copies the trigger into
 * the controls. Changing the type decides which optional controls appear, and UpdateLayout then
 * moves the buttons and resizes the form. OK reads the server list and the overridden parameters
 * back from the grids, then updates the trigger or adds a new one.
 */
#region

using System;
using System.Collections.Generic;
using Calrafen.BuildLab.Core;
using Calrafen.BuildLab.Core.Model;
using System.Windows.Forms;

#endregion

namespace Calrafen.BuildLab.AdminClient
{
    public partial class TriggerForm : Form
    {
        private readonly IBuildTypeAdministration _buildTypeProxy;
        private readonly ITriggerAdministration _triggerProxy;
        private string _buildType = "";
        /// <summary>
        /// Null means the form is adding a trigger; OK_Click fills it with the new trigger.
        /// </summary>
        private Trigger _trigger;
        /// <summary>
        /// Together with _buildType, this names the build type whose parameters are loaded and
        /// which gets a new trigger.
        /// </summary>
        private string _teamProject = "";

        /// <summary>
        /// Edit a given build type trigger
        /// </summary>
        /// <param name="triggerProxy">The trigger administration service proxy</param>
        /// <param name="buildTypeProxy">The build type administration service proxy</param>
        /// <param name="trigger">The trigger to edit</param>
        /// <param name="teamProject">The team project</param>
        /// <param name="buildType">The build type</param>
        public TriggerForm(ITriggerAdministration triggerProxy, IBuildTypeAdministration buildTypeProxy, Trigger trigger, string teamProject, string buildType)
        {
            _triggerProxy = triggerProxy;
            _buildTypeProxy = buildTypeProxy;
            _trigger = trigger;
            _teamProject = teamProject;
            _buildType = buildType;
            InitializeComponent();
            // Only the caption differs from the add constructor; edit mode is chosen in
            // TriggerForm_Load by _trigger being non-null.
            Text = "Update trigger";
        }

        /// <summary>
        /// Create a new build type trigger
        /// </summary>
        /// <param name="triggerProxy">The trigger administration service proxy</param>
        /// <param name="buildTypeProxy">The build type administration service proxy</param>
        /// <param name="teamProject">The team project</param>
        /// <param name="buildType">The build type</param>
        public TriggerForm(ITriggerAdministration triggerProxy, IBuildTypeAdministration buildTypeProxy, string teamProject, string buildType)
        {
            _triggerProxy = triggerProxy;
            _buildTypeProxy = buildTypeProxy;
            _teamProject = teamProject;
            _buildType = buildType;
            InitializeComponent();
            Text = "Add trigger";
        }

        private void TriggerForm_Load(object sender, EventArgs e)
        {
            using (new WaitCursor(this))
            {
                // trigger type
                Type.Items.Add(TriggerType.CheckinInclude);
                Type.Items.Add(TriggerType.CheckinExclude);
                Type.Items.Add(TriggerType.Schedule);
                // Selecting index 0 raises Type_SelectedIndexChanged, which already runs
                // UpdateLayout before the grids get their columns.
                Type.SelectedIndex = 0;

                // build server and parameters for a server checkin build trigger
                groupTriggerParameters.Visible = false;            
                groupBuildServers.Visible = false;

                // build parameters names
                DataGridViewTextBoxColumn colName = new DataGridViewTextBoxColumn();
                colName.Name = "Name";
                colName.DataPropertyName = "Name";
                TriggerParameters.Columns.Add(colName);

                // build parameters original
                DataGridViewTextBoxColumn colValue = new DataGridViewTextBoxColumn();
                colValue.Name = "Original Value";
                colValue.DataPropertyName = "Value";
                TriggerParameters.Columns.Add(colValue);

                // build parameters override
                DataGridViewTextBoxColumn colOverride = new DataGridViewTextBoxColumn();
                colOverride.Name = "New Value";                
                colOverride.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                // This column has no DataPropertyName, so it is not bound and holds only the
                // override values typed in or filled by PopulateOverriddenParameters.
                TriggerParameters.Columns.Add(colOverride);
 
            
                // With automatic columns off, only the three columns above are shown for the bound
                // parameters.
                TriggerParameters.AutoGenerateColumns = false;
                TriggerParameters.ClearSelection();
                TriggerParameters.ScrollBars = ScrollBars.Both;                
                // The parameter rows come from the build type loaded for this project, so the Name
                // column supplies the keys that overrides are matched on.
                TriggerParameters.DataSource = _buildTypeProxy.LoadBuildType(_teamProject, _buildType).Parameters;


                // build server
                DataGridViewTextBoxColumn colServer = new DataGridViewTextBoxColumn();
                colServer.Name = "Server";
                colServer.DataPropertyName = "Server";
                BuildServers.Columns.Add(colServer);
                BuildServers.AutoGenerateColumns = false;
                BuildServers.ClearSelection();
                BuildServers.ScrollBars = ScrollBars.Both;
               

                if (_trigger != null)
                {
                    // The type of an existing trigger cannot be changed.
                    Type.Enabled = false;
                    // Set before the Populate calls, which fill nothing unless Type.Text names
                    // CheckinInclude.
                    Type.Text = _trigger.Type.ToString();
                    Data.Text = _trigger.Data;
                    // Either Populate call makes both advanced groups visible when it finds data,
                    // so an edited trigger opens in advanced mode only if it has servers or
                    // overrides.
                    PopulateOverriddenParameters();
                    PopulateBuildServers();
                }
                UpdateLayout();
            }
        }

        private void OK_Click(object sender, System.EventArgs e)
        {
            using (new WaitCursor(this))
            {
                // For any type but CheckinInclude both collections come back empty, so
                // saving clears the servers and overrides.
                Dictionary<string, string> newOverriddenParameters = ExtractOverriddenParameters();
                List<string> newBuildServers = ExtractBuildServers();

                // The two collections replace the stored servers and parameters outright rather
                // than being merged with them.
                if (_trigger != null)
                {                    
                    // Type.Text must match a TriggerType name, or Enum.Parse throws
                    // ArgumentException.
                    _trigger.Type = (TriggerType)Enum.Parse(typeof(TriggerType), Type.Text);
                    _trigger.Data = Data.Text;                   
                    _trigger.Servers = newBuildServers;
                    _trigger.Parameters = newOverriddenParameters;
                    _triggerProxy.UpdateTrigger(_trigger);
                }
                else
                {
                    _trigger = new Trigger((TriggerType) Enum.Parse(typeof (TriggerType), Type.Text), Data.Text, newBuildServers, newOverriddenParameters);
                    _triggerProxy.AddTriggerToBuildType(_teamProject, _buildType, _trigger);
                }

                // Because the OK button's DialogResult is OK, ShowDialog callers get OK back after
                // this close.
                Close();
            }
        }

        private void Cancel_Click(object sender, System.EventArgs e)
        {
            using (new WaitCursor(this))
            {
                Close();
            }
        }

        private void TriggerData_TextChanged(object sender, System.EventArgs e)
        {
            using (new WaitCursor(this))
            {
                // OK starts disabled in the designer and is enabled only while the trigger data is
                // non-empty; setting Data.Text in edit mode also runs this.
                OK.Enabled = Data.Text != String.Empty;
            }
        }

        private void Type_SelectedIndexChanged(object sender, System.EventArgs e)
        {            
            if (Type.Text == TriggerType.CheckinInclude.ToString())
            {
                ToggleMode.Visible = true;
                ScheaduleOverview.Visible = false;
            }
            else
            {
                // Only Schedule triggers offer the schedule overview button.
                if (Type.Text == TriggerType.Schedule.ToString())
                {
                    ScheaduleOverview.Visible = true;
                }
                else 
                {
                    ScheaduleOverview.Visible = false;
                }

                // Leaving CheckinInclude hides both advanced groups, so they reappear only through
                // the toggle button after switching back.
                groupTriggerParameters.Visible = false;
                groupBuildServers.Visible = false;

                ToggleMode.Visible = false;
            }
            UpdateLayout();
        }

        private void ToggleParameters_Click(object sender, System.EventArgs e)
        {
            // Both groups flip independently; they stay in step only because every other place
            // sets them together.
            groupTriggerParameters.Visible = !groupTriggerParameters.Visible;            
            groupBuildServers.Visible = !groupBuildServers.Visible;
            UpdateLayout();
        }

        private void UpdateLayout()
        {
            // A child control reports Visible as false whenever its group is hidden, so this
            // follows groupTriggerParameters.
            if (TriggerParameters.Visible)
            {
                // With the designer sizes, 10 + 62 + 110 + 156 = 338 puts the buttons at 338, and
                // the form height becomes 40 + 338 + 23 = 401.
                OK.Top = 10 + groupBuildServers.Top + groupBuildServers.Height + groupTriggerParameters.Height;
                Cancel.Top = 10 + groupBuildServers.Top + groupBuildServers.Height + groupTriggerParameters.Height;
                ToggleMode.Top = 10 + groupBuildServers.Top + groupBuildServers.Height + groupTriggerParameters.Height;
                Height = 40 + ToggleMode.Top + ToggleMode.Height;
                ToggleMode.Text = "<< Simple Mode";
            }
            else
            {
                // With the designer sizes, 10 + 36 + 20 = 66 puts the buttons at 66, and the form
                // height becomes 40 + 66 + 23 = 129.
                OK.Top = 10 + Data.Top + Data.Height;
                Cancel.Top = 10 + Data.Top + Data.Height;
                ToggleMode.Top = 10 + Data.Top + Data.Height;
                Height = 40 + ToggleMode.Top + ToggleMode.Height;
                ToggleMode.Text = "Advanced Mode >>";
            }

            if (ScheaduleOverview.Visible)
            {
                // Example: 345 - (122 + 10) = 213 leaves room for the schedule button beside the
                // data box.
                Data.Width = Type.Width - (ScheaduleOverview.Width + 10);
            }
            else
            {
                Data.Width = Type.Width;
            }
        }
     
        private void PopulateBuildServers() 
        {
            if (_trigger != null && Type.Text == TriggerType.CheckinInclude.ToString())
            {
                // The groups are shown once per server, so a trigger with no servers leaves them
                // as they were.
                foreach (string server in _trigger.Servers)
                {
                    BuildServers.Rows.Add(new object[] { server });
                    groupTriggerParameters.Visible = true;
                    groupBuildServers.Visible = true;
                }
            }
            
        }

        private void PopulateOverriddenParameters() 
        {
            if (_trigger != null && Type.Text == TriggerType.CheckinInclude.ToString())
            {
                foreach (DataGridViewRow row in TriggerParameters.Rows)
                {
                    // Column 0 holds the parameter name and column 2 the override, so only
                    // parameters that the build type still defines get their stored value back.
                    if (_trigger.Parameters.ContainsKey((string)row.Cells[0].Value))
                    {
                        row.Cells[2].Value = _trigger.Parameters[(string)row.Cells[0].Value];
                        groupTriggerParameters.Visible = true;
                        groupBuildServers.Visible = true;
                    }
                }
            }
        }

        private List<string> ExtractBuildServers()
        {
            List<string> result = new List<string>();
            if (Type.Text == TriggerType.CheckinInclude.ToString())
            {
                foreach (DataGridViewRow row in BuildServers.Rows)
                {
                    string text = (string)row.Cells[0].Value;

                    // Empty cells, including the grid's blank new-entry row whose value is null,
                    // are skipped.
                    if (!String.IsNullOrEmpty(text))
                    {
                        result.Add(text);
                    }
                }
            }          
            
            return result;
        }

        private Dictionary<string,string> ExtractOverriddenParameters() 
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
          
            if (Type.Text == TriggerType.CheckinInclude.ToString())
            {
                foreach (DataGridViewRow row in TriggerParameters.Rows)
                {
                    String text = (string)row.Cells[2].Value;

                    // Only rows with an override are kept, keyed by the Name column; two rows with
                    // the same name would make Dictionary.Add throw ArgumentException.
                    if (!String.IsNullOrEmpty(text))
                    {
                        result.Add((string)row.Cells[0].Value, (string)row.Cells[2].Value);
                    }
                }
            }            
            
            return result;
        }

        private void ScheaduleOverview_Click(object sender, EventArgs e)
        {
            String str = "";
            // Every Schedule trigger of every build type in the project yields one line of its
            // data and the build type name.
            foreach (BuildType buildType in _buildTypeProxy.ListBuildTypes(_teamProject))
            {
                foreach (Trigger trigger in buildType.Triggers.Values)
                {
                    if (trigger.Type == TriggerType.Schedule)
                    {
                        str += trigger.Data+" running build type "+buildType.Name+Environment.NewLine;
                    }
                }
            }

            // With no scheduled triggers the message box shows an empty text.
            MessageBox.Show(str, "Overview of scheduled build types for project "+_teamProject);
        }
    }
}
