using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElbeVel.ConfigurationWizard;

namespace ElbeVel.WizardBase
{
	/// <summary>
	/// A wizard window: the pages fill the window above a strip with Back, Next, Finish and
	/// Cancel, and each page draws its own header (title and subtitle). Pages are the
	/// cwBasePage controls added to Controls, kept in the order they were added; SetPageIndex
	/// moves one. Only the current page is visible. Next and Back follow what the page
	/// returns: "" goes to the next (previous) page, null stays, a page's Name jumps to that
	/// page, and a name not in the list goes to the next (previous) page.
	/// </summary>
	public class WizardForm : Form
	{
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Label lblButtonsLine;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Button btnFinish;
		private System.Windows.Forms.Button btnCancel;

		private List<cwBasePage> pages = new List<cwBasePage>();
		private cwBasePage currentPage = null;

		public WizardForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.lblButtonsLine = new System.Windows.Forms.Label();
			this.btnBack = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.btnFinish = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblButtonsLine
			// 
			this.lblButtonsLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblButtonsLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblButtonsLine.Location = new System.Drawing.Point(0, 0);
			this.lblButtonsLine.Name = "lblButtonsLine";
			this.lblButtonsLine.Size = new System.Drawing.Size(498, 2);
			this.lblButtonsLine.TabIndex = 4;
			// 
			// btnBack
			// 
			this.btnBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBack.Enabled = false;
			this.btnBack.Location = new System.Drawing.Point(168, 10);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(75, 23);
			this.btnBack.TabIndex = 0;
			this.btnBack.Text = "< &Back";
			this.btnBack.Click += new System.EventHandler(this.OnClickBack);
			// 
			// btnNext
			// 
			this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnNext.Enabled = false;
			this.btnNext.Location = new System.Drawing.Point(243, 10);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(75, 23);
			this.btnNext.TabIndex = 1;
			this.btnNext.Text = "&Next >";
			this.btnNext.Click += new System.EventHandler(this.OnClickNext);
			// 
			// btnFinish
			// 
			this.btnFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnFinish.Enabled = false;
			this.btnFinish.Location = new System.Drawing.Point(330, 10);
			this.btnFinish.Name = "btnFinish";
			this.btnFinish.Size = new System.Drawing.Size(75, 23);
			this.btnFinish.TabIndex = 2;
			this.btnFinish.Text = "&Finish";
			this.btnFinish.Click += new System.EventHandler(this.OnClickFinish);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.Location = new System.Drawing.Point(411, 10);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.OnClickCancel);
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.lblButtonsLine);
			this.pnlButtons.Controls.Add(this.btnBack);
			this.pnlButtons.Controls.Add(this.btnNext);
			this.pnlButtons.Controls.Add(this.btnFinish);
			this.pnlButtons.Controls.Add(this.btnCancel);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Location = new System.Drawing.Point(0, 310);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(498, 44);
			this.pnlButtons.TabIndex = 100;
			// 
			// WizardForm
			// 
			this.ClientSize = new System.Drawing.Size(498, 354);
			this.Controls.Add(this.pnlButtons);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WizardForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// A page joins the end of the page list, hidden, and the button strip stays last in
		/// Controls, so a page's child index and its page index agree.
		/// </summary>
		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);

			cwBasePage page = e.Control as cwBasePage;
			if(page != null)
			{
				page.Visible = false;
				page.Dock = DockStyle.Fill;
				pages.Add(page);
				this.Controls.SetChildIndex(this.pnlButtons, this.Controls.Count - 1);
			}
		}

		protected override void OnControlRemoved(ControlEventArgs e)
		{
			base.OnControlRemoved(e);

			cwBasePage page = e.Control as cwBasePage;
			if(page != null)
			{
				pages.Remove(page);
				if(page == currentPage)
				{
					currentPage = null;
				}
			}
		}

		/// <summary>
		/// Moves a page to the given place in the page list.
		/// </summary>
		protected void SetPageIndex(cwBasePage page, int index)
		{
			if(pages.Remove(page))
			{
				pages.Insert(Math.Min(Math.Max(index, 0), pages.Count), page);
			}
		}

		/// <summary>
		/// The first page becomes current when the form loads, after the derived constructor
		/// has finished (pages read settings it stores last).
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			ActivatePage(0);
		}

		/// <summary>
		/// Enables the buttons a page asks for. Back needs a page before the current one.
		/// </summary>
		public void SetWizardButtons(WizardButton buttons)
		{
			btnBack.Enabled = (buttons & WizardButton.Back) != 0 && pages.IndexOf(currentPage) > 0;
			btnNext.Enabled = (buttons & WizardButton.Next) != 0;
			btnFinish.Enabled = (buttons & WizardButton.Finish) != 0;
			btnCancel.Enabled = buttons != WizardButton.None;
		}

		/// <summary>
		/// Next: the current page's OnWizardNext chooses the page to go to. Pages call it too
		/// (with e null), so e is not read.
		/// </summary>
		public void OnClickNext(object sender, EventArgs e)
		{
			if(currentPage == null)
				return;

			int index = pages.IndexOf(currentPage);
			string nextPage = currentPage.OnWizardNext();
			if(nextPage == null)
				return;

			ActivatePage(FindPage(nextPage, index + 1));
		}

		private void OnClickBack(object sender, EventArgs e)
		{
			if(currentPage == null)
				return;

			int index = pages.IndexOf(currentPage);
			string prevPage = currentPage.OnWizardBack();
			if(prevPage == null)
				return;

			ActivatePage(FindPage(prevPage, index - 1));
		}

		/// <summary>
		/// Finish lets the current page save its values (null keeps the wizard open), then
		/// closes with OK.
		/// </summary>
		private void OnClickFinish(object sender, EventArgs e)
		{
			if(currentPage != null && currentPage.OnWizardNext() == null)
				return;

			this.DialogResult = DialogResult.OK;
			if(!this.Modal)
				this.Close();
		}

		/// <summary>
		/// Cancel goes through Close so that FormClosing handlers can refuse it.
		/// </summary>
		private void OnClickCancel(object sender, EventArgs e)
		{
			this.Close();
		}

		private int FindPage(string name, int fallback)
		{
			if(name.Length > 0)
			{
				for(int i = 0; i < pages.Count; i++)
				{
					if(pages[i].Name == name)
						return i;
				}
			}
			return fallback;
		}

		/// <summary>
		/// Shows the page at index and calls its OnSetActive; an index outside the list keeps
		/// the current page.
		/// </summary>
		private void ActivatePage(int index)
		{
			if(index < 0 || index >= pages.Count)
				return;

			cwBasePage page = pages[index];
			if(currentPage != null && currentPage != page)
			{
				currentPage.Visible = false;
			}
			currentPage = page;
			page.Visible = true;
			page.OnSetActive();
		}
	}
}
