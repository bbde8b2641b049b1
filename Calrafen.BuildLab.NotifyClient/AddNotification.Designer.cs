namespace Calrafen.BuildLab.NotifyClient
{
  partial class AddNotification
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
      this.ProjectLabel = new System.Windows.Forms.Label();
      this.Project = new System.Windows.Forms.ComboBox();
      this.TypeLabel = new System.Windows.Forms.Label();
      this.Type = new System.Windows.Forms.ComboBox();
      this.DataLabel = new System.Windows.Forms.Label();
      this.Data = new System.Windows.Forms.TextBox();
      this.OK = new System.Windows.Forms.Button();
      this.Cancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // ProjectLabel
      // 
      this.ProjectLabel.AutoSize = true;
      this.ProjectLabel.Location = new System.Drawing.Point(9, 15);
      this.ProjectLabel.Name = "ProjectLabel";
      this.ProjectLabel.Size = new System.Drawing.Size(71, 13);
      this.ProjectLabel.TabIndex = 0;
      this.ProjectLabel.Text = "Team project:";
      // 
      // Project
      // 
      this.Project.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.Project.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.Project.Location = new System.Drawing.Point(90, 12);
      this.Project.Name = "Project";
      this.Project.Size = new System.Drawing.Size(242, 21);
      this.Project.TabIndex = 1;
      // 
      // TypeLabel
      // 
      this.TypeLabel.AutoSize = true;
      this.TypeLabel.Location = new System.Drawing.Point(9, 42);
      this.TypeLabel.Name = "TypeLabel";
      this.TypeLabel.Size = new System.Drawing.Size(34, 13);
      this.TypeLabel.TabIndex = 2;
      this.TypeLabel.Text = "Type:";
      // 
      // Type
      // 
      this.Type.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.Type.Location = new System.Drawing.Point(90, 39);
      this.Type.Name = "Type";
      this.Type.Size = new System.Drawing.Size(242, 21);
      this.Type.TabIndex = 3;
      // 
      // DataLabel
      // 
      this.DataLabel.AutoSize = true;
      this.DataLabel.Location = new System.Drawing.Point(9, 69);
      this.DataLabel.Name = "DataLabel";
      this.DataLabel.Size = new System.Drawing.Size(33, 13);
      this.DataLabel.TabIndex = 4;
      this.DataLabel.Text = "Data:";
      // 
      // Data
      // 
      this.Data.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.Data.Location = new System.Drawing.Point(90, 66);
      this.Data.Name = "Data";
      this.Data.Size = new System.Drawing.Size(242, 20);
      this.Data.TabIndex = 5;
      // 
      // OK
      // 
      this.OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.OK.Location = new System.Drawing.Point(170, 98);
      this.OK.Name = "OK";
      this.OK.Size = new System.Drawing.Size(78, 26);
      this.OK.TabIndex = 6;
      this.OK.Text = "OK";
      this.OK.UseVisualStyleBackColor = true;
      this.OK.Click += new System.EventHandler(this.OK_Click);
      // 
      // Cancel
      // 
      this.Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.Cancel.Location = new System.Drawing.Point(254, 98);
      this.Cancel.Name = "Cancel";
      this.Cancel.Size = new System.Drawing.Size(78, 26);
      this.Cancel.TabIndex = 7;
      this.Cancel.Text = "Cancel";
      this.Cancel.UseVisualStyleBackColor = true;
      this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
      // 
      // AddNotification
      // 
      this.AcceptButton = this.OK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.Cancel;
      this.ClientSize = new System.Drawing.Size(344, 136);
      this.Controls.Add(this.Cancel);
      this.Controls.Add(this.OK);
      this.Controls.Add(this.Data);
      this.Controls.Add(this.DataLabel);
      this.Controls.Add(this.Type);
      this.Controls.Add(this.TypeLabel);
      this.Controls.Add(this.Project);
      this.Controls.Add(this.ProjectLabel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AddNotification";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Add notification";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Label ProjectLabel;
    private System.Windows.Forms.ComboBox Project;
    private System.Windows.Forms.Label TypeLabel;
    private System.Windows.Forms.ComboBox Type;
    private System.Windows.Forms.Label DataLabel;
    private System.Windows.Forms.TextBox Data;
    private System.Windows.Forms.Button OK;
    private System.Windows.Forms.Button Cancel;
  }
}
