using System;
using System.Drawing;
using System.Windows.Forms;
using ElbeVel.WizardBase;

namespace ElbeVel.ConfigurationWizard
{
	/// <summary>
	/// Base of the configuration wizard's pages: a white header with titleLabel and
	/// subtitleLabel above the page's own controls, access to the wizard form and the settings
	/// it edits, and the hooks WizardForm calls.
	/// </summary>
	public class cwBasePage : UserControl
	{
		private System.Windows.Forms.Panel pnlHeader;
		private System.Windows.Forms.Label lblHeaderLine;
		protected System.Windows.Forms.Label titleLabel;
		protected System.Windows.Forms.Label subtitleLabel;

		public cwBasePage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.pnlHeader = new System.Windows.Forms.Panel();
			this.titleLabel = new System.Windows.Forms.Label();
			this.subtitleLabel = new System.Windows.Forms.Label();
			this.lblHeaderLine = new System.Windows.Forms.Label();
			this.pnlHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.titleLabel.Location = new System.Drawing.Point(9, 5);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size(480, 16);
			this.titleLabel.TabIndex = 0;
			this.titleLabel.Text = "Title";
			// 
			// subtitleLabel
			// 
			this.subtitleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.subtitleLabel.Location = new System.Drawing.Point(21, 22);
			this.subtitleLabel.Name = "subtitleLabel";
			this.subtitleLabel.Size = new System.Drawing.Size(468, 16);
			this.subtitleLabel.TabIndex = 1;
			this.subtitleLabel.Text = "Subtitle";
			// 
			// pnlHeader
			// 
			this.pnlHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlHeader.BackColor = System.Drawing.SystemColors.Window;
			this.pnlHeader.Controls.Add(this.titleLabel);
			this.pnlHeader.Controls.Add(this.subtitleLabel);
			this.pnlHeader.Location = new System.Drawing.Point(0, 0);
			this.pnlHeader.Name = "pnlHeader";
			this.pnlHeader.Size = new System.Drawing.Size(498, 42);
			this.pnlHeader.TabIndex = 100;
			// 
			// lblHeaderLine
			// 
			this.lblHeaderLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblHeaderLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblHeaderLine.Location = new System.Drawing.Point(0, 42);
			this.lblHeaderLine.Name = "lblHeaderLine";
			this.lblHeaderLine.Size = new System.Drawing.Size(498, 2);
			this.lblHeaderLine.TabIndex = 101;
			// 
			// cwBasePage
			// 
			this.Controls.Add(this.pnlHeader);
			this.Controls.Add(this.lblHeaderLine);
			this.Name = "cwBasePage";
			this.Size = new System.Drawing.Size(498, 310);
			this.pnlHeader.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The wizard the page is shown in (pages are added straight to its Controls).
		/// </summary>
		protected WizardForm Wizard
		{
			get
			{
				return (WizardForm) this.Parent;
			}
		}

		/// <summary>
		/// The copy of the settings the wizard edits.
		/// </summary>
		protected GarbeBex.Data.Configuration Config
		{
			get
			{
				return ((ConfigurationWizardForm) Wizard).Config;
			}
		}

		protected ElbeVel.TrayAlert.AlertsConfig AlertConfig
		{
			get
			{
				return ((ConfigurationWizardForm) Wizard).AlertConfig;
			}
		}

		/// <summary>
		/// The wizard's mode: ConfigurationWizardForm.FULL_CONFIG, WRPS_CONFIG or NOTIFIER_CONFIG.
		/// </summary>
		protected int ConfigFlags
		{
			get
			{
				return ((ConfigurationWizardForm) Wizard).configFlags;
			}
		}

		/// <summary>
		/// Called each time the page becomes the current page.
		/// </summary>
		protected internal virtual bool OnSetActive()
		{
			return true;
		}

		/// <summary>
		/// Called on Next (and Finish): "" goes to the next page, null stays on this page, a
		/// page's Name goes to that page.
		/// </summary>
		protected internal virtual string OnWizardNext()
		{
			return "";
		}

		/// <summary>
		/// Called on Back: "" goes to the previous page, null stays on this page, a page's Name
		/// goes to that page.
		/// </summary>
		protected internal virtual string OnWizardBack()
		{
			return "";
		}
	}
}
