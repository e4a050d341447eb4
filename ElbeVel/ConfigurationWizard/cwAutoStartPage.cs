/*
 * Lets the user choose whether the app runs at Windows login and how many minutes it waits before
 * synchronizing. On activation the page loads these from the shared Config, and Next writes them
 * back; the Back target depends on the Config setting for Windows sync.
 */
using System;


namespace ElbeVel.ConfigurationWizard
{
    public partial class cwAutoStartPage : cwBasePage
    {
        public cwAutoStartPage()
        {
            InitializeComponent();
        }

        protected internal override bool OnSetActive()
        {
            if (!base.OnSetActive())
            {
                return false;
            }

            chkAutoStart.Checked = this.Config.autoStart;
            // NumericUpDown throws if startDelay falls outside the designer's 0–60 range.
            numDelay.Value = this.Config.startDelay;
            // Called directly because setting Checked to its current value raises no
            // CheckedChanged, which would leave the delay controls out of step.
            chkAutoStart_CheckedChanged(null, null);

            Wizard.SetWizardButtons(WizardBase.WizardButton.Back | WizardBase.WizardButton.Next);

            return true;
        }

        protected internal override string OnWizardNext()
        {
            // update our global config settings
            this.Config.autoStart = chkAutoStart.Checked;
            this.Config.startDelay = int.Parse(numDelay.Value.ToString());

            // An empty name goes on to the next page.
            return "";
        }

        protected internal override string OnWizardBack()
        {
            // The previous page differs depending on whether Windows sync was enabled earlier.
            if (this.Config.enableWindowsSync)
            {
                return "cwWPSyncIntroIntialSyncPage";
            }
            else
            {
                return "cwCredentialsPage";
            }
       }

        private void chkAutoStart_CheckedChanged(object sender, EventArgs e)
        {
            lblHowLongWait.Enabled = chkAutoStart.Checked;
            lblStartSync.Enabled = chkAutoStart.Checked;
            lblMinutes.Enabled = chkAutoStart.Checked;
            numDelay.Enabled = chkAutoStart.Checked;
        }
    }
}
