namespace Calrafen.BuildLab.AdminClient
{
    partial class ProgressForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            this.BuildsProgressBar = new System.Windows.Forms.ProgressBar();
            this.Abort = new System.Windows.Forms.Button();
            this.Message = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // BuildsProgressBar
            // 
            this.BuildsProgressBar.Location = new System.Drawing.Point(3, 27);
            this.BuildsProgressBar.Name = "BuildsProgressBar";
            this.BuildsProgressBar.Size = new System.Drawing.Size(359, 23);
            this.BuildsProgressBar.TabIndex = 0;
            // 
            // Abort
            // 
            this.Abort.DialogResult = System.Windows.Forms.DialogResult.None;
            this.Abort.Location = new System.Drawing.Point(287, 55);
            this.Abort.Name = "Abort";
            this.Abort.Size = new System.Drawing.Size(75, 23);
            this.Abort.TabIndex = 1;
            this.Abort.Text = "Abort";
            this.Abort.UseVisualStyleBackColor = true;
            this.Abort.Click += new System.EventHandler(this.Abort_Click);
            // 
            // Message
            // 
            this.Message.AutoSize = true;
            this.Message.Location = new System.Drawing.Point(0, 9);
            this.Message.Name = "Message";
            this.Message.Size = new System.Drawing.Size(0, 13);
            this.Message.TabIndex = 2;
            // 
            // ProgressForm
            // 
            this.AcceptButton = this.Abort;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(367, 84);
            this.Controls.Add(this.Message);
            this.Controls.Add(this.Abort);
            this.Controls.Add(this.BuildsProgressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ProgressForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Caption goes here...";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProgressForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ProgressBar BuildsProgressBar;
        private System.Windows.Forms.Button Abort;
        private System.Windows.Forms.Label Message;
    }
}
