/*
 * Shows a modal dialog where the user picks or types a location name, using a sync manager and
 * alert configuration supplied by the caller. On load, a worker thread fetches location names and
 * marshals each one onto the UI thread to fill the list, while a blocking status dialog waits
 * until the worker closes it. Selecting a list entry copies its text into the text box. OK repeats
 * the same worker-plus-status-dialog pattern to store the chosen name in the configuration, then
 * closes the form with OK and sets reloadFeeds for the caller to read.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using GarbeBex.SyncManager;
using GarbeBex.Util;

namespace ElbeVel.TrayAlert
{
    public class ChooseLocation : Form
    {
        private SyncManager syncManager = null;
        private AlertsConfig alertsConfig = null;
        System.Threading.Thread threadWorker;
        /// <summary>
        /// The workers close whatever dialog this field refers to in their finally blocks, so each
        /// caller assigns a new dialog before starting its thread.
        /// </summary>
        private StatusDialog dlgStatus = null;
        /// <summary>
        /// Copied from the text box on the UI thread before the worker starts, so ConfigureLocation
        /// never reads the control from another thread.
        /// </summary>
        private string newLocationName = null;
        /// <summary>
        /// Public so the caller can check it after the dialog returns; it starts false and is only
        /// set by btnOk_Click.
        /// </summary>
        public bool reloadFeeds = false;

        private IContainer components = null;
        private Button btnOk;
        private Button btnCancel;
        private TextBox txtLocation;
        private Label label2;
        private ListBox lbLocations;
        private Label label1;

        /// <summary>
        /// Used with Control.Invoke so the worker thread can run AddLocation on the thread that
        /// owns the list box.
        /// </summary>
        private delegate void AddLocationDelegate(string locationName);

        public ChooseLocation(SyncManager syncManager, AlertsConfig alertsConfig)
        {
            InitializeComponent();
            this.syncManager = syncManager;
            this.alertsConfig = alertsConfig;
            // The current name is prefilled, so pressing OK without editing leaves the
            // configuration as it is.
            txtLocation.Text = alertsConfig.LocationName;
        }

        private void ChooseLocation_Load(object sender, EventArgs e)
        {
            dlgStatus = new StatusDialog();
            // The status dialog already exists at this point because the worker's finally block
            // invokes on it.
            threadWorker = new Thread(new ThreadStart(GetLocationsThreaded));
            threadWorker.Name = "ChooseLocation.GetLocations";
            threadWorker.Start();

            dlgStatus.StatusTitle = "Getting Locations...";
            dlgStatus.StatusMsg = "Getting Locations...";
            // Blocks Load until the worker closes the status dialog, so the list is filled while
            // this modal status window is up.
            dlgStatus.ShowDialog();
        }

        private void GetLocationsThreaded()
        {
            try
            {
                GarbeBex.SyncManager.LocationsService.Location[] locations = syncManager.GetLocations();
                foreach (GarbeBex.SyncManager.LocationsService.Location loc in locations)
                {
                    AddLocationDelegate deleg = new AddLocationDelegate(AddLocation);
                    // Invoke is synchronous and runs AddLocation on the UI thread that owns the
                    // list box, adding one item per location in service order.
                    this.Invoke(deleg, new object[] { loc.name });
                }
            }
            catch (Exception ex)
            {
                Logger.Error("ChooseLocation.GetLocationsThreaded", ex);
                // Shown from the worker thread with no owner window; the status dialog is still
                // closed afterwards by the finally block, so Load does not stay blocked.
                MessageBox.Show("Your locations could not be retrieved.\r\nPlease try again later.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Running in finally means ShowDialog in the calling handler returns on success
                // and on failure alike; Invoke is needed because the dialog belongs to the UI
                // thread.
                dlgStatus.Invoke(new CloseStatusDialogDelegate(dlgStatus.CloseStatusDialog), null);
            }
        }

        private void AddLocation(string locationName)
        {
            lbLocations.Items.Add(locationName);
        }

        private void lbLocations_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no selection the text box keeps whatever was typed or prefilled.
            if (lbLocations.SelectedItems.Count > 0)
            {
                txtLocation.Text = lbLocations.SelectedItems[0].ToString();
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Only an empty string is rejected; a name made only of spaces still reaches
            // ConfigureLocation.
            if (txtLocation.Text.Length == 0)
            {
                MessageBox.Show("Please supply a location name.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            dlgStatus = new StatusDialog();
            newLocationName = txtLocation.Text;
            threadWorker = new Thread(new ThreadStart(ConfigureLocation));
            threadWorker.Name = "ChooseLocation.ConfigureLocation";
            threadWorker.Start();

            // Set whenever the name is non-empty, whether or not the configure call changes
            // anything or succeeds.
            reloadFeeds = true;
            dlgStatus.StatusTitle = "Configuring Location...";
            dlgStatus.StatusMsg = "Configuring Location...";
            // Returns only after the worker closes the status dialog; the form then closes with
            // OK.
            dlgStatus.ShowDialog();
            this.DialogResult = DialogResult.OK;
        }


        private void ConfigureLocation()
        {
            try
            {
                // If the name is unchanged, the service call is skipped and the existing ID and
                // sync token are kept.
                if (alertsConfig.LocationName != newLocationName)
                {
                    // The ID is assigned first; if the call throws, neither the ID nor the name
                    // changes.
                    alertsConfig.LocationID = syncManager.ConfigureLocation(newLocationName);
                    alertsConfig.LocationName = newLocationName;
                    // An empty token resets sync state for the newly chosen location.
                    alertsConfig.SyncToken = "";
                }
            }
            catch (Exception ex)
            {
                Logger.Error("ChooseLocation.ConfigureLocation", ex);
                MessageBox.Show("Your location could not be configured at this time.\r\nPlease try again later.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Closing the dialog here lets btnOk_Click continue and set DialogResult even when
                // configuration failed.
                dlgStatus.Invoke(new CloseStatusDialogDelegate(dlgStatus.CloseStatusDialog), null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is released here; the worker threads and status dialogs
            // are not tracked by it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires OK as AcceptButton, so Enter runs btnOk_Click, and Cancel as CancelButton with
        /// DialogResult.Cancel, so Esc closes the form without configuring anything.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ChooseLocation));
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.txtLocation = new TextBox();
            this.label2 = new Label();
            this.lbLocations = new ListBox();
            this.label1 = new Label();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Location = new Point(120, 214);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.TabIndex = 11;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(201, 214);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // txtLocation
            // 
            this.txtLocation.Location = new Point(97, 186);
            this.txtLocation.Name = "txtLocation";
            this.txtLocation.Size = new Size(179, 20);
            this.txtLocation.TabIndex = 9;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(8, 189);
            this.label2.Name = "label2";
            this.label2.Size = new Size(83, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Location to use:";
            // 
            // lbLocations
            // 
            this.lbLocations.FormattingEnabled = true;
            this.lbLocations.Location = new Point(11, 43);
            this.lbLocations.Name = "lbLocations";
            this.lbLocations.Size = new Size(265, 134);
            this.lbLocations.TabIndex = 7;
            this.lbLocations.SelectedIndexChanged += new EventHandler(this.lbLocations_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.Location = new Point(8, 7);
            this.label1.Name = "label1";
            this.label1.Size = new Size(265, 31);
            this.label1.TabIndex = 6;
            this.label1.Text = "Please choose which location you would like to use with the Desktop Notifier, or create a new location.";
            // 
            // ChooseLocation
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(285, 245);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.txtLocation);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lbLocations);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChooseLocation";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Choose Location";
            this.Load += new EventHandler(this.ChooseLocation_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
