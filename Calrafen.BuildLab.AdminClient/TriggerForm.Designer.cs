namespace Calrafen.BuildLab.AdminClient
{
    partial class TriggerForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TriggerForm));
            this.Cancel = new System.Windows.Forms.Button();
            this.OK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.Type = new System.Windows.Forms.ComboBox();
            this.Data = new System.Windows.Forms.TextBox();
            this.ToggleMode = new System.Windows.Forms.Button();
            this.ScheaduleOverview = new System.Windows.Forms.Button();
            this.groupBuildServers = new System.Windows.Forms.GroupBox();
            this.BuildServers = new System.Windows.Forms.DataGridView();
            this.groupTriggerParameters = new System.Windows.Forms.GroupBox();
            this.TriggerParameters = new System.Windows.Forms.DataGridView();
            this.groupBuildServers.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BuildServers)).BeginInit();
            this.groupTriggerParameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TriggerParameters)).BeginInit();
            this.SuspendLayout();
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(379, 337);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(50, 23);
            this.Cancel.TabIndex = 9;
            this.Cancel.Text = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // OK
            // 
            this.OK.AccessibleName = "";
            this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OK.Enabled = false;
            this.OK.Location = new System.Drawing.Point(324, 337);
            this.OK.Name = "OK";
            this.OK.Size = new System.Drawing.Size(49, 23);
            this.OK.TabIndex = 8;
            this.OK.Text = "OK";
            this.OK.UseVisualStyleBackColor = true;
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(67, 13);
            this.label1.TabIndex = 10;
            this.label1.Text = "Trigger Type";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 36);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(66, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "Trigger Data";
            // 
            // Type
            // 
            this.Type.FormattingEnabled = true;
            this.Type.Location = new System.Drawing.Point(84, 9);
            this.Type.Name = "Type";
            this.Type.Size = new System.Drawing.Size(345, 21);
            this.Type.TabIndex = 12;
            this.Type.SelectedIndexChanged += new System.EventHandler(this.Type_SelectedIndexChanged);
            // 
            // Data
            // 
            this.Data.Location = new System.Drawing.Point(84, 36);
            this.Data.Name = "Data";
            this.Data.Size = new System.Drawing.Size(217, 20);
            this.Data.TabIndex = 13;
            this.Data.TextChanged += new System.EventHandler(this.TriggerData_TextChanged);
            // 
            // ToggleMode
            // 
            this.ToggleMode.Location = new System.Drawing.Point(12, 337);
            this.ToggleMode.Name = "ToggleMode";
            this.ToggleMode.Size = new System.Drawing.Size(109, 23);
            this.ToggleMode.TabIndex = 15;
            this.ToggleMode.Text = "<< Simple";
            this.ToggleMode.UseVisualStyleBackColor = true;
            this.ToggleMode.Click += new System.EventHandler(this.ToggleParameters_Click);
            // 
            // ScheaduleOverview
            // 
            this.ScheaduleOverview.Location = new System.Drawing.Point(307, 36);
            this.ScheaduleOverview.Name = "ScheaduleOverview";
            this.ScheaduleOverview.Size = new System.Drawing.Size(122, 23);
            this.ScheaduleOverview.TabIndex = 16;
            this.ScheaduleOverview.Text = "Scheadule Overview";
            this.ScheaduleOverview.UseVisualStyleBackColor = true;
            this.ScheaduleOverview.Click += new System.EventHandler(this.ScheaduleOverview_Click);
            // 
            // groupBuildServers
            // 
            this.groupBuildServers.Controls.Add(this.BuildServers);
            this.groupBuildServers.Location = new System.Drawing.Point(12, 62);
            this.groupBuildServers.Name = "groupBuildServers";
            this.groupBuildServers.Size = new System.Drawing.Size(417, 110);
            this.groupBuildServers.TabIndex = 17;
            this.groupBuildServers.TabStop = false;
            this.groupBuildServers.Text = "Build Servers";
            // 
            // BuildServers
            // 
            this.BuildServers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.BuildServers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BuildServers.Location = new System.Drawing.Point(3, 16);
            this.BuildServers.Name = "BuildServers";
            this.BuildServers.Size = new System.Drawing.Size(411, 91);
            this.BuildServers.TabIndex = 0;
            // 
            // groupTriggerParameters
            // 
            this.groupTriggerParameters.Controls.Add(this.TriggerParameters);
            this.groupTriggerParameters.Location = new System.Drawing.Point(14, 175);
            this.groupTriggerParameters.Name = "groupTriggerParameters";
            this.groupTriggerParameters.Size = new System.Drawing.Size(412, 156);
            this.groupTriggerParameters.TabIndex = 18;
            this.groupTriggerParameters.TabStop = false;
            this.groupTriggerParameters.Text = "Build Parameters";
            // 
            // TriggerParameters
            // 
            this.TriggerParameters.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.TriggerParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TriggerParameters.Location = new System.Drawing.Point(3, 16);
            this.TriggerParameters.Name = "TriggerParameters";
            this.TriggerParameters.Size = new System.Drawing.Size(406, 137);
            this.TriggerParameters.TabIndex = 15;
            // 
            // TriggerForm
            // 
            this.AcceptButton = this.OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(441, 372);
            this.Controls.Add(this.groupTriggerParameters);
            this.Controls.Add(this.groupBuildServers);
            this.Controls.Add(this.ScheaduleOverview);
            this.Controls.Add(this.ToggleMode);
            this.Controls.Add(this.Data);
            this.Controls.Add(this.Type);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TriggerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AddTrigger";
            this.Load += new System.EventHandler(this.TriggerForm_Load);
            this.groupBuildServers.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.BuildServers)).EndInit();
            this.groupTriggerParameters.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.TriggerParameters)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.Button OK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox Type;
        private System.Windows.Forms.TextBox Data;
        private System.Windows.Forms.Button ToggleMode;
        private System.Windows.Forms.Button ScheaduleOverview;
        private System.Windows.Forms.GroupBox groupBuildServers;
        private System.Windows.Forms.DataGridView BuildServers;
        private System.Windows.Forms.GroupBox groupTriggerParameters;
        private System.Windows.Forms.DataGridView TriggerParameters;
    }
}
