/*
 * A dialog for choosing which feeds belong to the current location, shown as two list views: the
 * left holds every other available feed and the right holds the feeds already subscribed to the
 * location. On load a worker thread fetches both subscription lists through the SyncManager. It
 * drops from the available list any feed whose xmlUrl is already subscribed, then marshals each
 * item onto the UI thread with Invoke while a modal StatusDialog blocks input. Moving items
 * between the views changes each LocationFeedInfo's pending action, so a move back cancels the
 * earlier one. On OK a second worker thread sends only the pending additions and removals.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Xml;
using GarbeBex.SyncManager;
using GarbeBex.Util;

namespace ElbeVel.TrayAlert
{
	public class FeedManager : System.Windows.Forms.Form
	{
		#region Private Member Variables
		private ColumnHeader columnHeader1;
		private System.Windows.Forms.ListView lstVwLocFeeds;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnLeftOne;
		private System.Windows.Forms.Button btnLeftAll;
		private System.Windows.Forms.Button btnRightAll;
		private System.Windows.Forms.Button btnRightOne;
		private System.Windows.Forms.GroupBox gbLocationFeeds;
		private System.Windows.Forms.TextBox txtLocation;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnChangeLoc;
		private System.Windows.Forms.GroupBox gbAllFeeds;
		private System.Windows.Forms.ListView lstVwAllFeeds;
		private System.Windows.Forms.ColumnHeader colFeed;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Created fresh for each background operation; the worker closes it through Invoke, which
		/// is what lets the blocking ShowDialog call return.
		/// </summary>
		private StatusDialog dlgStatus;
		private System.Threading.Thread threadWorker;

		private SyncManager syncManager =null;

		private AlertsConfig alertsConfig;

		private delegate void EndListViewUpdatesDelegate();

		private delegate void BeginListViewUpdatesDelegate();

		/// <summary>
		/// Set by any move so OK knows whether to contact the server; nothing resets it.
		/// </summary>
		private bool changesMade = false;
		private delegate void AddFeedToListDelegate(ListView lstVw, LocationFeedInfo feedInfo);

		/// <summary>
		/// Hold LocationFeedInfo objects after loading, but btnOk_Click replaces both with
		/// snapshots of ListViewItems, which is the form UpdateLocationThreaded expects.
		/// </summary>
		private ArrayList alOnlineFeeds = null;
		private ArrayList alNotifierFeeds = null;
		/// <summary>
		/// True while a mouse button is held in that view; the DragEnter handlers use it to refuse
		/// a drop back onto the view the drag started from.
		/// </summary>
		private bool leftViewMouseDown = false;
		private bool rightViewMouseDown = false;

		private ListViewColumnSorterText lvAllColumnSorter;
		private ListViewColumnSorterText lvLocColumnSorter;

		private string installType;

		private delegate void CloseFormDelegate();
		#endregion

		#region Constructor
		public FeedManager(SyncManager syncManager, AlertsConfig alertsConfig, string installType)
		{
			InitializeComponent();
			this.syncManager = syncManager;
			this.alertsConfig = alertsConfig;
			this.installType= installType;
			alOnlineFeeds = new ArrayList();
			alNotifierFeeds = new ArrayList();
			lvAllColumnSorter = new ListViewColumnSorterText();
			lvLocColumnSorter = new ListViewColumnSorterText();

			// The sorters decide item order whenever Sort is called, including after each load and
			// each move.
			this.lstVwAllFeeds.ListViewItemSorter = this.lvAllColumnSorter;
			this.lstVwLocFeeds.ListViewItemSorter = this.lvLocColumnSorter;
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// dynamically resize the list views
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FeedManager_SizeChanged(object sender, System.EventArgs e)
		{
			// middle of the window
			int middle = ((this.Width / 2) - 19);
			// middle of 2 list boxes
			int middleHgt = ((this.Height / 2) - 60 - 6);
			// width of our list vws
			int lstWid = middle - 5 - 11;

			// move buttons
			btnLeftOne.Left	= middle;
			btnLeftAll.Left	= middle;
			btnRightAll.Left = middle;
			btnRightOne.Left = middle;
			
			// position our middle buttons
			btnRightOne.Top	 = middleHgt;
			// The four 30-pixel move buttons are stacked 35 pixels apart, starting at middleHgt.
			// At the 360-pixel minimum height, middleHgt = 180 - 66 = 114, giving tops of 114,
			// 149, 184 and 219.
			btnRightAll.Top	 = middleHgt + 30 + 5;
			btnLeftAll.Top	 = middleHgt + 60 + 10;
			btnLeftOne.Top	 = middleHgt + 90 + 15;
			// resize our listviews both in 1/2
			gbAllFeeds.Width   = lstWid;
			// At the 566-pixel minimum width, middle = 283 - 19 = 264 and lstWid = 264 - 16 = 248,
			// which matches the designer's button column and group box widths.
			gbLocationFeeds.Width  = lstWid;
		}

		private void FeedManager_Load(object sender, System.EventArgs e)
		{
			// Also reached from btnChangeLoc_Click, so each call reloads both views for whatever
			// location alertsConfig now names.
			txtLocation.Text = alertsConfig.LocationName;
			
			dlgStatus = new StatusDialog();
			// The worker is started before ShowDialog, which blocks here until the worker closes
			// the status dialog. The worker's Invoke calls run on this thread while the modal loop
			// pumps messages.
			threadWorker= new System.Threading.Thread(new ThreadStart(LoadFeedsThreaded));
			threadWorker.Name="FeedManager.LoadFeeds";
			threadWorker.Start();

			dlgStatus.StatusTitle="Gathering Feeds...";
			dlgStatus.StatusMsg="Gathering Feeds...";
			dlgStatus.ShowDialog();
		}

		private void LoadFeedsThreaded()
		{
			bool success = true;
			try
			{
				// Runs on the UI thread: clears both views and suspends their repainting until
				// EndListViewUpdates.
				this.Invoke(new BeginListViewUpdatesDelegate(BeginListViewUpdates));

				XmlElement xmlSubList = null;

				// The install type, compared without regard to case, selects which catalog
				// subscription list supplies the available feeds.
				if (installType.ToUpper().Equals("NGES"))
				{
					xmlSubList = syncManager.GetSubscriptionList("GarbeBex Enterprise Web Edition","");
				}
				else
				{
					xmlSubList = syncManager.GetSubscriptionList("GarbeBex Web Edition","");
				}

				// Takes every outline element that has an xmlUrl attribute, at any depth, so
				// nested folder outlines are flattened into one list.
				XmlNodeList list = xmlSubList.SelectNodes("//outline[@xmlUrl]");
				alOnlineFeeds = new ArrayList();
				foreach (XmlNode node in list)
					alOnlineFeeds.Add(new LocationFeedInfo((XmlElement)node));

				// The location's own subscriptions are looked up by location name rather than by
				// ID.
				xmlSubList = syncManager.GetSubscriptionList(alertsConfig.LocationName, "");
				list = xmlSubList.SelectNodes("//outline[@xmlUrl]");
				alNotifierFeeds = new ArrayList();
				foreach (XmlNode node in list)
					alNotifierFeeds.Add(new LocationFeedInfo((XmlElement)node));

				// Remove feeds from our online feeds list if the feed is part of the location subscriptions
				// since we are only concerned with adding/removing from location (adding simply adds a new "feedid"

				foreach (LocationFeedInfo notifierFeed in alNotifierFeeds)
				{
					// For each subscribed feed, only the first available entry with an equal
					// xmlUrl is removed. The break ends the indexed loop right after the list
					// changes, and duplicates further along stay in the available list.
					for (int i = 0; i < alOnlineFeeds.Count; i++)
					{
						LocationFeedInfo online = (LocationFeedInfo) alOnlineFeeds[i];
						if (online.xmlUrl.Equals(notifierFeed.xmlUrl))
						{
							alOnlineFeeds.Remove(online);
							break;
						}
					}
				}

				// We update feeds to our list view controls by calling with an invoke from the main UI thread.
				foreach (LocationFeedInfo onlineFeed in alOnlineFeeds)
				{
					// Each control update goes through Invoke because the list views belong to the
					// UI thread. Invoke waits for each add to finish.
					this.Invoke(
						new AddFeedToListDelegate(AddFeedToList),
						new object[] {lstVwAllFeeds,onlineFeed}
						);
				}

				foreach (LocationFeedInfo notifierFeed in alNotifierFeeds)
				{
					this.Invoke(
						new AddFeedToListDelegate(AddFeedToList),
						new object[] {lstVwLocFeeds,notifierFeed}
						);
				}
			}
			catch(Exception exc)
			{
				Logger.Error("FeedManager.LoadFeedsThreaded", exc);
				MessageBox.Show("Your feeds could not be loaded.\r\nPlease try again later.",
					"Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				success = false;
			}
			finally
			{
				// On failure the form is closed instead of showing partial lists. On success the
				// views are sorted and repainted.
				if (!success)
				{
					this.Invoke(new CloseFormDelegate(this.Close));
				}
				else
				{
					this.Invoke(
						new EndListViewUpdatesDelegate(EndListViewUpdates)
						);
				}
				// Closing the status dialog in either case releases the ShowDialog call in
				// FeedManager_Load.
				dlgStatus.Invoke(new CloseStatusDialogDelegate(dlgStatus.CloseStatusDialog));
			}
			dlgStatus = null;
		}

		/// <summary>
		/// Works from the ListViewItem snapshots taken in btnOk_Click. Right-side items marked ADD
		/// are added to the location, left-side items marked DELETE are removed, and items marked
		/// NONE are skipped.
		/// </summary>
		private void UpdateLocationThreaded()
		{
			try
			{
				foreach (ListViewItem item in alNotifierFeeds)
				{
					LocationFeedInfo feedInfo = (LocationFeedInfo)item.Tag;
					if (feedInfo.action == LocationFeedInfo.LocationFeedAction.ADD)
					{
						// A feedId that is not an integer throws into the catch below. Calls
						// already sent for earlier items are not undone, and later items are not
						// processed.
						int feedId = int.Parse(feedInfo.feedId);
						syncManager.AddFeedToLocation(alertsConfig.LocationID, feedId);
					}
				}
				foreach (ListViewItem item in alOnlineFeeds)
				{
					LocationFeedInfo feedInfo = (LocationFeedInfo)item.Tag;
					if (feedInfo.action == LocationFeedInfo.LocationFeedAction.DELETE)
					{
						int feedId = int.Parse(feedInfo.feedId);
						syncManager.RemoveFeedFromLocation(alertsConfig.LocationID, feedId);
					}
				}
			}
			catch(Exception exc)
			{
				Logger.Error("FeedManager.UpdateLocationThreaded", exc);
				MessageBox.Show("Your changes could not be saved.\r\nPlease try again later.",
					"Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			finally
			{
				// Closes the status dialog so btnOk_Click's ShowDialog returns.
				if (dlgStatus != null)
				{
					dlgStatus.Invoke(new CloseStatusDialogDelegate(dlgStatus.CloseStatusDialog));
				}
			}
		}

		private void BeginListViewUpdates()
		{
			lstVwAllFeeds.BeginUpdate();
			lstVwLocFeeds.BeginUpdate();
			lstVwAllFeeds.Items.Clear();
			lstVwLocFeeds.Items.Clear();
		}

		private void EndListViewUpdates()
		{
			// Sorting happens before EndUpdate so the views repaint once, already in order;
			// MoveFeeds relies on this to end its own BeginUpdate calls.
			lstVwAllFeeds.Sort();
			lstVwLocFeeds.Sort();
			lstVwAllFeeds.EndUpdate();
			lstVwLocFeeds.EndUpdate();
		}

		private void AddFeedToList(ListView lstVw, LocationFeedInfo feedInfo)
		{
			ListViewItem item = new ListViewItem(feedInfo.text);
			item.Tag = feedInfo;

			lstVw.Items.Add(item);
		}

		private void MoveFeeds(ListView fromView, ListView toView, bool selectedOnly)
		{
			this.lstVwAllFeeds.BeginUpdate();
			this.lstVwLocFeeds.BeginUpdate();
			try 
			{

				ArrayList list;
				if (selectedOnly)
				{
					// The items are copied first because removing them from the live SelectedItems
					// or Items collection during enumeration would change the collection being
					// walked.
					list = new ArrayList(fromView.SelectedItems);
				}
				else
				{
					list = new ArrayList(fromView.Items);
				}
			
				foreach (ListViewItem item in list)
				{
					fromView.Items.Remove(item);
					toView.Items.Add(item);
					item.Selected = false;

					LocationFeedInfo feedInfo = (LocationFeedInfo) item.Tag;
				
					// Moving right turns NONE into ADD and DELETE into NONE, and moving left is
					// the mirror image. For example, a subscribed feed moved left becomes DELETE,
					// and moving it back makes it NONE again, so OK sends nothing for it.
					if (fromView == this.lstVwAllFeeds)
					{
						if (feedInfo.action == LocationFeedInfo.LocationFeedAction.NONE)
						{
							feedInfo.action = LocationFeedInfo.LocationFeedAction.ADD;
						}
						else if (feedInfo.action == LocationFeedInfo.LocationFeedAction.DELETE)
						{
							feedInfo.action = LocationFeedInfo.LocationFeedAction.NONE;
						}
					}
					else if (fromView == this.lstVwLocFeeds)
					{
						if (feedInfo.action == LocationFeedInfo.LocationFeedAction.NONE)
						{
							feedInfo.action = LocationFeedInfo.LocationFeedAction.DELETE;
						}
						else if (feedInfo.action == LocationFeedInfo.LocationFeedAction.ADD)
						{
							feedInfo.action = LocationFeedInfo.LocationFeedAction.NONE;
						}
					}
				}
				// Set even when no item was selected and nothing moved.
				changesMade = true;
			}
			finally 
			{
				EndListViewUpdates();
			}
		}

		private void btnRightOne_Click(object sender, System.EventArgs e)
		{
			MoveFeeds(this.lstVwAllFeeds, this.lstVwLocFeeds, true);
		}

		private void btnRightAll_Click(object sender, System.EventArgs e)
		{
			MoveFeeds(this.lstVwAllFeeds, this.lstVwLocFeeds, false);
		}

		private void btnLeftAll_Click(object sender, System.EventArgs e)
		{
			MoveFeeds(this.lstVwLocFeeds, this.lstVwAllFeeds, false);
		}

		private void btnLeftOne_Click(object sender, System.EventArgs e)
		{
			MoveFeeds(this.lstVwLocFeeds, this.lstVwAllFeeds, true);
		}

		/// <summary>
		/// btnOk has DialogResult OK, so the form closes after this handler returns. With no
		/// changes, it closes without any server call.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			if (changesMade)
			{
				this.alOnlineFeeds = new ArrayList(this.lstVwAllFeeds.Items);
				this.alNotifierFeeds = new ArrayList(this.lstVwLocFeeds.Items);

				dlgStatus = new StatusDialog();
				threadWorker= new System.Threading.Thread(new ThreadStart(UpdateLocationThreaded));
				threadWorker.Name="FeedManager.UpdateLocation";
				threadWorker.Start();

				dlgStatus.StatusTitle="Updating Feeds...";
				dlgStatus.StatusMsg="Updating Feeds...";
				dlgStatus.ShowDialog();

			}
		}

		/// <summary>
		/// Returns the first selected item's sub-item texts joined with commas, for example "A" and
		/// "B" give "A,B", or an empty string when nothing is selected. The trailing comma is
		/// trimmed.
		/// </summary>
		public string GetItemText(ListView LVIEW)
		{
			int iCount = LVIEW.SelectedIndices.Count;
			if (iCount <= 0)
			{
				return "";
			}

			IEnumerator objenum = LVIEW.SelectedItems.GetEnumerator();
			objenum.MoveNext();
			ListViewItem objitem = (ListViewItem)objenum.Current;
			string sRes = "";
			for (int i=0;i<objitem.SubItems.Count;i++)
				sRes += objitem.SubItems[i].Text + ",";
            
			// ok, now we remove the extra "," from the end
			sRes = sRes.Substring(0,sRes.Length - 1);
			return sRes;
		}


		private void lstVwAllFeeds_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.leftViewMouseDown = true;

			// Dbl click items on left to the right side
			if (e.Button == MouseButtons.Left && e.Clicks == 2)
			{
				this.btnRightOne_Click(e,null);
			}
		}

		private void lstVwLocFeeds_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.rightViewMouseDown = true;
			
			// Dbl click items on right to the left side
			if (e.Button == MouseButtons.Left && e.Clicks == 2)
			{
				this.btnLeftOne_Click(e,null);
			}
		}

		private void lstVwAllFeeds_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.leftViewMouseDown = false;
		}

		private void lstVwLocFeeds_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.rightViewMouseDown = false;
		}

		private void lstVwAllFeeds_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A drag starts only while the button that went down in this view is still held, and
			// never for the right button.
			if (!this.leftViewMouseDown || e.Button == MouseButtons.Right)
				return;

			string sbuffer = this.GetItemText(this.lstVwAllFeeds);
			if (sbuffer == "")	
				return;

			// The text is only the drag payload. The drop handlers ignore it and move the current
			// selection of the source view.
			this.lstVwAllFeeds.DoDragDrop(sbuffer, DragDropEffects.Move | DragDropEffects.Copy);
		}

		private void lstVwLocFeeds_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (!this.rightViewMouseDown || e.Button == MouseButtons.Right)
				return;

			string sbuffer = this.GetItemText(this.lstVwLocFeeds);
			if (sbuffer == "")	
				return;

			this.lstVwLocFeeds.DoDragDrop(sbuffer, DragDropEffects.Move | DragDropEffects.Copy);
		}

		private void lstVwAllFeeds_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Copy is accepted only from a drag that began in the other view. Inside its own view
			// the mouse-down flag is still set, so the effect is None.
			if (e.Data.GetDataPresent(DataFormats.Text) && !leftViewMouseDown)
				e.Effect = DragDropEffects.Copy;
			else
				e.Effect = DragDropEffects.None;
		}

		private void lstVwLocFeeds_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.Text) && !rightViewMouseDown)
				e.Effect = DragDropEffects.Copy;
			else
				e.Effect = DragDropEffects.None;
		}

		private void lstVwAllFeeds_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// The dropped data is ignored: a drop here moves the selected items from the location
			// view. Both flags are cleared because the drag may end without a MouseUp reaching the
			// source view.
			btnLeftOne_Click(sender,e);
			this.leftViewMouseDown = false;
			this.rightViewMouseDown = false;
		}

		private void lstVwLocFeeds_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			btnRightOne_Click(sender,e);
			this.leftViewMouseDown = false;
			this.rightViewMouseDown = false;
		}

		#endregion

		private void btnChangeLoc_Click(object sender, System.EventArgs e)
		{
			// The dialog may change alertsConfig. When it asks for a reload, both views are
			// rebuilt from the server, discarding any moves not yet saved.
			ChooseLocation dlg = new ChooseLocation(syncManager, alertsConfig);
			dlg.ShowDialog();
			if (dlg.reloadFeeds)
			{
				this.FeedManager_Load(sender,e);
			}
		}

		private void lstVwAllFeeds_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			try
			{
				// Clicking the current sort column flips its order; clicking another column makes
				// it the sort column in ascending order.
				if (e.Column == lvAllColumnSorter.SortColumn) 
				{
					// Reverse the current sort direction for this column.
					if (lvAllColumnSorter.Order == System.Windows.Forms.SortOrder.Ascending) 
					{
						lvAllColumnSorter.Order = System.Windows.Forms.SortOrder.Descending;
					} 
					else 
					{
						lvAllColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
					}
				} 
				else 
				{
					// Set the column number that is to be sorted; default to ascending.
					lvAllColumnSorter.SortColumn = e.Column;
					lvAllColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
				}
				
				// Perform the sort with these new sort options.
				this.lstVwAllFeeds.Sort();
			}
			catch (System.Exception exc)
			{
				// The support contact in the message depends on the same install-type check used
				// when loading feeds.
				string helpMsg = "An error occured that was not expected.";
				if (installType.ToUpper().Equals("NGES"))
				{
					helpMsg += "\r\nPlease contact enterprisesupport@vendor.example to report this issue";
				}
				else
				{
					helpMsg += "\r\nPlease contact beta@vendor.example to report this issue";
				}
					
				Logger.Error("FeedManager.lstVwAllFeeds_ColumnClick", exc);
				MessageBox.Show(helpMsg,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}

		private void lstVwLocFeeds_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			try
			{
				// Same toggle rule as the other view, applied to this view's own sorter.
				if ( e.Column == lvLocColumnSorter.SortColumn ) 
				{
					// Reverse the current sort direction for this column.
					if (lvLocColumnSorter.Order == System.Windows.Forms.SortOrder.Ascending) 
					{
						lvLocColumnSorter.Order = System.Windows.Forms.SortOrder.Descending;
					} 
					else 
					{
						lvLocColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
					}
				} 
				else 
				{
					// Set the column number that is to be sorted; default to ascending.
					lvLocColumnSorter.SortColumn = e.Column;
					lvLocColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
				}
				
				// Perform the sort with these new sort options.
				this.lstVwLocFeeds.Sort();
			}
			catch (System.Exception exc)
			{
				string helpMsg = "An error occured that was not expected.";
				if (installType.ToUpper().Equals("NGES"))
				{
					helpMsg += "\r\nPlease contact enterprisesupport@vendor.example to report this issue";
				}
				else
				{
					helpMsg += "\r\nPlease contact beta@vendor.example to report this issue";
				}
					
				Logger.Error("FeedManager.lstVwLocFeeds_ColumnClick", exc);
				MessageBox.Show(helpMsg,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here; the worker thread and status dialog
			// are not touched.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FeedManager));
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.lstVwLocFeeds = new System.Windows.Forms.ListView();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnLeftOne = new System.Windows.Forms.Button();
			this.btnLeftAll = new System.Windows.Forms.Button();
			this.btnRightAll = new System.Windows.Forms.Button();
			this.btnRightOne = new System.Windows.Forms.Button();
			this.gbLocationFeeds = new System.Windows.Forms.GroupBox();
			this.txtLocation = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnChangeLoc = new System.Windows.Forms.Button();
			this.gbAllFeeds = new System.Windows.Forms.GroupBox();
			this.lstVwAllFeeds = new System.Windows.Forms.ListView();
			this.colFeed = new System.Windows.Forms.ColumnHeader();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.gbLocationFeeds.SuspendLayout();
			this.panel1.SuspendLayout();
			this.gbAllFeeds.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Feed Name";
			this.columnHeader1.Width = 235;
			// 
			// lstVwLocFeeds
			// 
			this.lstVwLocFeeds.AllowDrop = true;
			this.lstVwLocFeeds.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							 this.columnHeader1});
			this.lstVwLocFeeds.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstVwLocFeeds.FullRowSelect = true;
			this.lstVwLocFeeds.HideSelection = false;
			this.lstVwLocFeeds.Location = new System.Drawing.Point(3, 16);
			this.lstVwLocFeeds.Name = "lstVwLocFeeds";
			this.lstVwLocFeeds.Size = new System.Drawing.Size(242, 219);
			this.lstVwLocFeeds.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lstVwLocFeeds.TabIndex = 1;
			this.lstVwLocFeeds.UseCompatibleStateImageBehavior = false;
			this.lstVwLocFeeds.View = System.Windows.Forms.View.Details;
			this.lstVwLocFeeds.DragDrop += new System.Windows.Forms.DragEventHandler(this.lstVwLocFeeds_DragDrop);
			this.lstVwLocFeeds.DragEnter += new System.Windows.Forms.DragEventHandler(this.lstVwLocFeeds_DragEnter);
			this.lstVwLocFeeds.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lstVwLocFeeds_MouseMove);
			this.lstVwLocFeeds.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstVwLocFeeds_MouseDown);
			this.lstVwLocFeeds.DoubleClick += new System.EventHandler(this.btnLeftOne_Click);
			this.lstVwLocFeeds.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lstVwLocFeeds_MouseUp);
			this.lstVwLocFeeds.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lstVwLocFeeds_ColumnClick);
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(390, 3);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "OK";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnLeftOne
			// 
			this.btnLeftOne.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnLeftOne.Location = new System.Drawing.Point(264, 219);
			this.btnLeftOne.Name = "btnLeftOne";
			this.btnLeftOne.Size = new System.Drawing.Size(30, 30);
			this.btnLeftOne.TabIndex = 14;
			this.btnLeftOne.Text = "<";
			this.btnLeftOne.UseVisualStyleBackColor = true;
			this.btnLeftOne.Click += new System.EventHandler(this.btnLeftOne_Click);
			// 
			// btnLeftAll
			// 
			this.btnLeftAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnLeftAll.Location = new System.Drawing.Point(264, 183);
			this.btnLeftAll.Name = "btnLeftAll";
			this.btnLeftAll.Size = new System.Drawing.Size(30, 30);
			this.btnLeftAll.TabIndex = 13;
			this.btnLeftAll.Text = "<<";
			this.btnLeftAll.UseVisualStyleBackColor = true;
			this.btnLeftAll.Click += new System.EventHandler(this.btnLeftAll_Click);
			// 
			// btnRightAll
			// 
			this.btnRightAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnRightAll.Location = new System.Drawing.Point(264, 147);
			this.btnRightAll.Name = "btnRightAll";
			this.btnRightAll.Size = new System.Drawing.Size(30, 30);
			this.btnRightAll.TabIndex = 12;
			this.btnRightAll.Text = ">>";
			this.btnRightAll.UseVisualStyleBackColor = true;
			this.btnRightAll.Click += new System.EventHandler(this.btnRightAll_Click);
			// 
			// btnRightOne
			// 
			this.btnRightOne.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnRightOne.Location = new System.Drawing.Point(264, 111);
			this.btnRightOne.Name = "btnRightOne";
			this.btnRightOne.Size = new System.Drawing.Size(30, 30);
			this.btnRightOne.TabIndex = 11;
			this.btnRightOne.Text = ">";
			this.btnRightOne.UseVisualStyleBackColor = true;
			this.btnRightOne.Click += new System.EventHandler(this.btnRightOne_Click);
			// 
			// gbLocationFeeds
			// 
			this.gbLocationFeeds.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
			this.gbLocationFeeds.Controls.Add(this.lstVwLocFeeds);
			this.gbLocationFeeds.Location = new System.Drawing.Point(300, 64);
			this.gbLocationFeeds.Name = "gbLocationFeeds";
			this.gbLocationFeeds.Size = new System.Drawing.Size(248, 238);
			this.gbLocationFeeds.TabIndex = 9;
			this.gbLocationFeeds.TabStop = false;
			this.gbLocationFeeds.Text = "Notifier Feeds";
			// 
			// txtLocation
			// 
			this.txtLocation.Location = new System.Drawing.Point(103, 20);
			this.txtLocation.Name = "txtLocation";
			this.txtLocation.ReadOnly = true;
			this.txtLocation.Size = new System.Drawing.Size(206, 20);
			this.txtLocation.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(9, 23);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Current Location:";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btnOk);
			this.panel1.Controls.Add(this.btnCancel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 310);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(558, 31);
			this.panel1.TabIndex = 10;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(471, 3);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 0;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnChangeLoc
			// 
			this.btnChangeLoc.Location = new System.Drawing.Point(315, 18);
			this.btnChangeLoc.Name = "btnChangeLoc";
			this.btnChangeLoc.Size = new System.Drawing.Size(112, 23);
			this.btnChangeLoc.TabIndex = 2;
			this.btnChangeLoc.Text = "Change Location";
			this.btnChangeLoc.UseVisualStyleBackColor = true;
			this.btnChangeLoc.Click += new System.EventHandler(this.btnChangeLoc_Click);
			// 
			// gbAllFeeds
			// 
			this.gbAllFeeds.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.gbAllFeeds.Controls.Add(this.lstVwAllFeeds);
			this.gbAllFeeds.Location = new System.Drawing.Point(11, 64);
			this.gbAllFeeds.Name = "gbAllFeeds";
			this.gbAllFeeds.Size = new System.Drawing.Size(248, 238);
			this.gbAllFeeds.TabIndex = 8;
			this.gbAllFeeds.TabStop = false;
			this.gbAllFeeds.Text = "All Other Feeds";
			// 
			// lstVwAllFeeds
			// 
			this.lstVwAllFeeds.AllowDrop = true;
			this.lstVwAllFeeds.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							 this.colFeed});
			this.lstVwAllFeeds.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstVwAllFeeds.FullRowSelect = true;
			this.lstVwAllFeeds.HideSelection = false;
			this.lstVwAllFeeds.Location = new System.Drawing.Point(3, 16);
			this.lstVwAllFeeds.Name = "lstVwAllFeeds";
			this.lstVwAllFeeds.Size = new System.Drawing.Size(242, 219);
			this.lstVwAllFeeds.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lstVwAllFeeds.TabIndex = 0;
			this.lstVwAllFeeds.UseCompatibleStateImageBehavior = false;
			this.lstVwAllFeeds.View = System.Windows.Forms.View.Details;
			this.lstVwAllFeeds.DragDrop += new System.Windows.Forms.DragEventHandler(this.lstVwAllFeeds_DragDrop);
			this.lstVwAllFeeds.DragEnter += new System.Windows.Forms.DragEventHandler(this.lstVwAllFeeds_DragEnter);
			this.lstVwAllFeeds.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lstVwAllFeeds_MouseMove);
			this.lstVwAllFeeds.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstVwAllFeeds_MouseDown);
			this.lstVwAllFeeds.DoubleClick += new System.EventHandler(this.btnRightOne_Click);
			this.lstVwAllFeeds.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lstVwAllFeeds_MouseUp);
			this.lstVwAllFeeds.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lstVwAllFeeds_ColumnClick);
			// 
			// colFeed
			// 
			this.colFeed.Text = "Feed Name";
			this.colFeed.Width = 235;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.btnChangeLoc);
			this.groupBox1.Controls.Add(this.txtLocation);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(11, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(537, 50);
			this.groupBox1.TabIndex = 7;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Location Information";
			// 
			// FeedManager
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(558, 341);
			this.Controls.Add(this.btnLeftOne);
			this.Controls.Add(this.btnLeftAll);
			this.Controls.Add(this.btnRightAll);
			this.Controls.Add(this.btnRightOne);
			this.Controls.Add(this.gbLocationFeeds);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.gbAllFeeds);
			this.Controls.Add(this.groupBox1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(566, 360);
			this.Name = "FeedManager";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Feed Manager";
			this.Load += new System.EventHandler(this.FeedManager_Load);
			this.SizeChanged += new System.EventHandler(this.FeedManager_SizeChanged);
			this.gbLocationFeeds.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.gbAllFeeds.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

	}
}
