namespace ElbeVel.ConfigurationWizard
{
    partial class cwAutoStartPage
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblHowLongWait = new System.Windows.Forms.Label();
            this.lblMinutes = new System.Windows.Forms.Label();
            this.numDelay = new System.Windows.Forms.NumericUpDown();
            this.lblStartSync = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.chkAutoStart = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.numDelay)).BeginInit();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Text = "Automatically Run Headline Desktop";
            this.subtitleLabel.Text = "Run Headline Desktop on Windows login";
            // 
            // lblHowLongWait
            // 
            this.lblHowLongWait.Enabled = false;
            this.lblHowLongWait.Location = new System.Drawing.Point(28, 99);
            this.lblHowLongWait.Name = "lblHowLongWait";
            this.lblHowLongWait.Size = new System.Drawing.Size(418, 15);
            this.lblHowLongWait.TabIndex = 14;
            this.lblHowLongWait.Text = "How long would you like Headline Desktop to wait before it connects to the inter" +
                "net?";
            // 
            // lblMinutes
            // 
            this.lblMinutes.AutoSize = true;
            this.lblMinutes.Enabled = false;
            this.lblMinutes.Location = new System.Drawing.Point(210, 123);
            this.lblMinutes.Name = "lblMinutes";
            this.lblMinutes.Size = new System.Drawing.Size(43, 13);
            this.lblMinutes.TabIndex = 13;
            this.lblMinutes.Text = "minutes";
            // 
            // numDelay
            // 
            this.numDelay.Enabled = false;
            this.numDelay.Location = new System.Drawing.Point(159, 120);
            this.numDelay.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.numDelay.Name = "numDelay";
            this.numDelay.Size = new System.Drawing.Size(50, 20);
            this.numDelay.TabIndex = 1;
            this.numDelay.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // lblStartSync
            // 
            this.lblStartSync.AutoSize = true;
            this.lblStartSync.Enabled = false;
            this.lblStartSync.Location = new System.Drawing.Point(28, 123);
            this.lblStartSync.Name = "lblStartSync";
            this.lblStartSync.Size = new System.Drawing.Size(129, 13);
            this.lblStartSync.TabIndex = 11;
            this.lblStartSync.Text = "Start synchronization after";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(9, 54);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(437, 18);
            this.label1.TabIndex = 9;
            this.label1.Text = "Would you like to automatically run Headline Desktop when you log into Windows?\r" +
                "\n";
            // 
            // chkAutoStart
            // 
            this.chkAutoStart.AutoSize = true;
            this.chkAutoStart.Location = new System.Drawing.Point(12, 75);
            this.chkAutoStart.Name = "chkAutoStart";
            this.chkAutoStart.Size = new System.Drawing.Size(205, 17);
            this.chkAutoStart.TabIndex = 0;
            this.chkAutoStart.Text = "Automatically run Headline Desktop";
            this.chkAutoStart.UseVisualStyleBackColor = true;
            this.chkAutoStart.CheckedChanged += new System.EventHandler(this.chkAutoStart_CheckedChanged);
            // 
            // cwAutoStartPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.lblHowLongWait);
            this.Controls.Add(this.lblMinutes);
            this.Controls.Add(this.numDelay);
            this.Controls.Add(this.lblStartSync);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.chkAutoStart);
            this.Name = "cwAutoStartPage";
            this.Controls.SetChildIndex(this.chkAutoStart, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.lblStartSync, 0);
            this.Controls.SetChildIndex(this.numDelay, 0);
            this.Controls.SetChildIndex(this.lblMinutes, 0);
            this.Controls.SetChildIndex(this.lblHowLongWait, 0);
            ((System.ComponentModel.ISupportInitialize)(this.numDelay)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        
        private System.Windows.Forms.Label lblHowLongWait;
        private System.Windows.Forms.Label lblMinutes;
        private System.Windows.Forms.NumericUpDown numDelay;
        private System.Windows.Forms.Label lblStartSync;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox chkAutoStart;
    }
}
