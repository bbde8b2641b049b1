namespace Calrafen.BuildLab.NotifyClient
{
  partial class ConfigForm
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigForm));
      this.AddNotification = new System.Windows.Forms.Button();
      this.NotificationGridView = new System.Windows.Forms.DataGridView();
      this.DeleteNotification = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.NotificationGridView)).BeginInit();
      this.SuspendLayout();
      // 
      // AddNotification
      // 
      this.AddNotification.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.AddNotification.Location = new System.Drawing.Point(261, 222);
      this.AddNotification.Name = "AddNotification";
      this.AddNotification.Size = new System.Drawing.Size(78, 26);
      this.AddNotification.TabIndex = 0;
      this.AddNotification.Text = "Add";
      this.AddNotification.UseVisualStyleBackColor = true;
      this.AddNotification.Click += new System.EventHandler(this.AddNotification_Click);
      // 
      // NotificationGridView
      // 
      this.NotificationGridView.AllowUserToAddRows = false;
      this.NotificationGridView.AllowUserToDeleteRows = false;
      this.NotificationGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.NotificationGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
      this.NotificationGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.NotificationGridView.Location = new System.Drawing.Point(2, 3);
      this.NotificationGridView.MultiSelect = false;
      this.NotificationGridView.Name = "NotificationGridView";
      this.NotificationGridView.ReadOnly = true;
      this.NotificationGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.NotificationGridView.Size = new System.Drawing.Size(337, 213);
      this.NotificationGridView.TabIndex = 1;
      this.NotificationGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.NotificationGridView_CellClick);
      // 
      // DeleteNotification
      // 
      this.DeleteNotification.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.DeleteNotification.Enabled = false;
      this.DeleteNotification.Location = new System.Drawing.Point(177, 222);
      this.DeleteNotification.Name = "DeleteNotification";
      this.DeleteNotification.Size = new System.Drawing.Size(78, 26);
      this.DeleteNotification.TabIndex = 2;
      this.DeleteNotification.Text = "Delete";
      this.DeleteNotification.UseVisualStyleBackColor = true;
      this.DeleteNotification.Click += new System.EventHandler(this.DeleteNotification_Click);
      // 
      // ConfigForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(344, 255);
      this.Controls.Add(this.DeleteNotification);
      this.Controls.Add(this.NotificationGridView);
      this.Controls.Add(this.AddNotification);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "ConfigForm";
      this.Text = "Configure TFS notifications";
      this.SizeChanged += new System.EventHandler(this.ConfigForm_SizeChanged);
      this.Load += new System.EventHandler(this.ConfigForm_Load);
      ((System.ComponentModel.ISupportInitialize)(this.NotificationGridView)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Button AddNotification;
    private System.Windows.Forms.DataGridView NotificationGridView;
    private System.Windows.Forms.Button DeleteNotification;
  }
}
