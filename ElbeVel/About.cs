/*
 * Shows a fixed-size About box. The constructor fills its labels after InitializeComponent creates
 * them: the version comes from the running assembly, and the product, account and service come
 * from the Configuration passed in.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using GarbeBex.Data;

namespace ElbeVel
{
	/// <summary>
	/// The About box: product, version, and the account and service the program is set up for.
	/// </summary>
	public class About : Form
	{
		private Label lblProduct;
		private Label lblVersion;
		private Label lblAccount;
		private Label lblService;
		private Button btnOk;

		public About(Configuration config)
		{
			InitializeComponent();
			Version v = Assembly.GetExecutingAssembly().GetName().Version;
			lblVersion.Text = "Version " + v.Major + "." + v.Minor + "." + v.Build + "." + v.Revision;
			// With a null configuration, the product name keeps its designer default and the
			// account and service labels stay empty.
			if (config != null)
			{
				if (config.InstallationType.ToUpper().Equals("NGES"))
					lblProduct.Text = "GarbeBex Desktop (Enterprise Server)";
				lblAccount.Text = "Account: " + (config.UseDefaultCredentials ? "your Windows login" : config.UserName);
				lblService.Text = "Service: " + config.BaseServicesUrl;
			}
		}

		private void InitializeComponent()
		{
			this.lblProduct = new Label();
			this.lblVersion = new Label();
			this.lblAccount = new Label();
			this.lblService = new Label();
			this.btnOk = new Button();
			this.SuspendLayout();
			// 
			// lblProduct
			// 
			this.lblProduct.Font = new Font(this.Font.FontFamily, 11F, FontStyle.Bold);
			this.lblProduct.Location = new Point(12, 12);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new Size(316, 22);
			this.lblProduct.Text = "GarbeBex Desktop";
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new Point(12, 40);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new Size(316, 18);
			// 
			// lblAccount
			// 
			this.lblAccount.Location = new Point(12, 62);
			this.lblAccount.Name = "lblAccount";
			this.lblAccount.Size = new Size(316, 18);
			// 
			// lblService
			// 
			this.lblService.Location = new Point(12, 84);
			this.lblService.Name = "lblService";
			this.lblService.Size = new Size(316, 18);
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = DialogResult.OK;
			this.btnOk.Location = new Point(253, 112);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new Size(75, 23);
			this.btnOk.TabIndex = 0;
			this.btnOk.Text = "OK";
			// 
			// About
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnOk;
			this.ClientSize = new Size(340, 146);
			this.Controls.Add(this.lblProduct);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblAccount);
			this.Controls.Add(this.lblService);
			this.Controls.Add(this.btnOk);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "About GarbeBex Desktop";
			this.ResumeLayout(false);
		}
	}
}
