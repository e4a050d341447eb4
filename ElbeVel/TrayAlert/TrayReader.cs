using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ElbeVel;
using ElbeVel.TrayAlert;
using GarbeBex.SyncManager.PostService;

namespace GarbeBex
{
	/// <summary>
	/// The notifier's pop-up reader near the tray. It pages through MainForm.ReaderPostItems
	/// (PostItem) as full text, summary or headline (AlertsConfig.DisplayOption), can clip a post,
	/// mark it read and open its link. It appears without taking the focus, fading in when the
	/// options say FADE, and the mouse-watcher thread hides it after AlertShowInterval unless the
	/// mouse is over it (MainForm suspends the watcher while its menus and dialogs are open).
	/// When it hides, MainForm.TrayReaderClosed gets the clipped, unclipped and last shown posts.
	/// </summary>
	public class TrayReader : Form
	{
		private const int WATCH_INTERVAL = 200;	// ms between two looks at the mouse
		private const int SUMMARY_LENGTH = 200;
		private const double FADE_STEP = 0.1;

		private MainForm owner;
		private AlertsConfig options;
		private bool showFade;
		private string loadPostID;
		private string installationType;

		private ArrayList posts = new ArrayList();
		private int currentIndex = -1;
		private ArrayList clippedPosts = new ArrayList();
		private ArrayList unClippedPosts = new ArrayList();
		private bool interacted = false;

		// mouse watcher: its thread counts the time the mouse is away while watching is on
		private Thread mouseWatcherThread;
		private volatile bool watching = false;
		private volatile bool watcherSuspended = false;
		private volatile bool watcherEnd = false;
		private int mouseAwayTime = 0;
		private Rectangle watchBounds = Rectangle.Empty;

		private System.Windows.Forms.Timer tmrFade;
		private bool fadingOut = false;

		private Label lblFeed;
		private Label lblPosition;
		private LinkLabel lnkTitle;
		private TextBox txtBody;
		private Button btnPrevious;
		private Button btnNext;
		private Button btnClip;
		private Button btnMarkRead;
		private Button btnClose;

		public delegate void UpdateReaderDelegate();

		public TrayReader(MainForm owner, AlertsConfig options, bool showFade, string loadPostID, string installationType)
		{
			InitializeComponent();
			this.owner = owner;
			this.options = options;
			this.showFade = showFade;
			this.loadPostID = loadPostID;
			this.installationType = installationType;

			if(installationType != null && installationType.ToUpper().Equals("NGES"))
				this.Text = "GarbeBex Enterprise Notifier";

			tmrFade = new System.Windows.Forms.Timer();
			tmrFade.Interval = 50;
			tmrFade.Tick += new EventHandler(tmrFade_Tick);

			mouseWatcherThread = new Thread(new ThreadStart(MouseWatcher));
			mouseWatcherThread.Name = "TrayReader.MouseWatcher";
			mouseWatcherThread.IsBackground = true;
			mouseWatcherThread.Start();
		}

		#region Properties
		protected override bool ShowWithoutActivation
		{
			get{return true;}
		}

		/// <summary>
		/// The post the next showing starts at; "-1" starts at the first one.
		/// </summary>
		public string LoadPostID
		{
			get{return loadPostID;}
			set{loadPostID = value;}
		}

		/// <summary>
		/// The post shown last, "-1" when there was none.
		/// </summary>
		public string LastPostID
		{
			get
			{
				PostItem post = CurrentPost;
				return post == null ? "-1" : post.PostID;
			}
		}

		// ClippedPost of each post clipped since the reader was shown
		public ArrayList ClippedPosts
		{
			get{return clippedPosts;}
		}

		// ids of the posts unclipped since the reader was shown
		public ArrayList UnClippedPosts
		{
			get{return unClippedPosts;}
		}

		// whether the user did anything in the reader since it was shown
		public bool Interacted
		{
			get{return interacted;}
		}

		private PostItem CurrentPost
		{
			get
			{
				if(currentIndex < 0 || currentIndex >= posts.Count)
					return null;
				return (PostItem)posts[currentIndex];
			}
		}
		#endregion

		#region Showing and hiding
		/// <summary>
		/// Shows the reader above the tray without taking the focus, at LoadPostID. It fades in
		/// when fade is asked and the options say FADE, else it pops up.
		/// </summary>
		public void ShowNoFocus(bool fade)
		{
			clippedPosts = new ArrayList();
			unClippedPosts = new ArrayList();
			interacted = false;
			LoadPosts(loadPostID);

			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			this.Location = new Point(area.Right - this.Width - 4, area.Bottom - this.Height - 4);

			fadingOut = false;
			if(fade && options.NotifyShow == NotifyShowType.FADE)
			{
				this.Opacity = 0;
				this.Show();
				tmrFade.Start();
			}
			else
			{
				this.Opacity = 1;
				this.Show();
			}
			StartWatching();

			owner.NotifierNewItems = false;
			owner.UpdateTrayIcon();
		}

		/// <summary>
		/// Brings the reader to the front with the focus.
		/// </summary>
		public void ActivateReader()
		{
			LoadPosts(LastPostID);
			tmrFade.Stop();
			fadingOut = false;
			this.Opacity = 1;
			this.Activate();
			this.BringToFront();
			StartWatching();
		}

		/// <summary>
		/// Takes the reader posts again after a check, staying on the post shown.
		/// </summary>
		public void UpdateReader()
		{
			LoadPosts(LastPostID);
		}

		public void SuspendMouseWatcherThread()
		{
			watcherSuspended = true;
		}

		public void ResumeMouseWatcherThread()
		{
			mouseAwayTime = 0;
			watcherSuspended = false;
		}

		private void StartWatching()
		{
			watchBounds = this.Bounds;
			mouseAwayTime = 0;
			watching = true;
		}

		/// <summary>
		/// Runs while the reader exists. While watching (and not suspended) it adds up the time
		/// the mouse is away from the reader; at AlertShowInterval the reader fades out.
		/// </summary>
		private void MouseWatcher()
		{
			while(!watcherEnd)
			{
				Thread.Sleep(WATCH_INTERVAL);
				if(!watching || watcherSuspended)
				{
					mouseAwayTime = 0;
					continue;
				}

				if(watchBounds.Contains(Control.MousePosition))
				{
					mouseAwayTime = 0;
				}
				else
				{
					mouseAwayTime += WATCH_INTERVAL;
					if(mouseAwayTime >= options.AlertShowInterval)
					{
						watching = false;
						try
						{
							this.BeginInvoke(new MethodInvoker(FadeOut));
						}
						catch(Exception)
						{
							// the reader was closed meanwhile
						}
					}
				}
			}
		}

		private void FadeOut()
		{
			if(!this.Visible)
				return;
			if(options.NotifyShow == NotifyShowType.FADE)
			{
				fadingOut = true;
				tmrFade.Start();
			}
			else
			{
				HideReader();
			}
		}

		private void tmrFade_Tick(object sender, EventArgs e)
		{
			if(fadingOut)
			{
				// The mouse coming back stops the fade-out.
				if(this.Bounds.Contains(Control.MousePosition))
				{
					tmrFade.Stop();
					fadingOut = false;
					this.Opacity = 1;
					StartWatching();
				}
				else if(this.Opacity <= FADE_STEP)
				{
					tmrFade.Stop();
					HideReader();
				}
				else
				{
					this.Opacity -= FADE_STEP;
				}
			}
			else if(this.Opacity >= 1 - FADE_STEP)
			{
				this.Opacity = 1;
				tmrFade.Stop();
			}
			else
			{
				this.Opacity += FADE_STEP;
			}
		}

		/// <summary>
		/// Hides the reader and tells MainForm, which hands the post states to the alerter. There
		/// is no user32 PostMessage under Mono, so that goes through BeginInvoke.
		/// </summary>
		private void HideReader()
		{
			watching = false;
			fadingOut = false;
			tmrFade.Stop();
			loadPostID = LastPostID;
			this.Visible = false;
			this.Opacity = 1;
			owner.BeginInvoke(new MethodInvoker(owner.TrayReaderClosed));
		}

		protected override void OnMove(EventArgs e)
		{
			base.OnMove(e);
			watchBounds = this.Bounds;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			watcherEnd = true;
			watching = false;
			tmrFade.Stop();
			base.OnFormClosed(e);
		}
		#endregion

		#region Posts
		/// <summary>
		/// Takes MainForm.ReaderPostItems and shows the post with the given id, or the first one.
		/// </summary>
		private void LoadPosts(string postId)
		{
			ArrayList readerPosts = owner.ReaderPostItems;
			posts = readerPosts == null ? new ArrayList() : new ArrayList(readerPosts);
			currentIndex = posts.Count > 0 ? 0 : -1;
			for(int i = 0; i < posts.Count; i++)
			{
				if(((PostItem)posts[i]).PostID == postId)
					currentIndex = i;
			}
			ShowPost();
		}

		private void ShowPost()
		{
			PostItem post = CurrentPost;
			btnPrevious.Enabled = currentIndex > 0;
			btnNext.Enabled = currentIndex >= 0 && currentIndex < posts.Count - 1;
			btnClip.Enabled = post != null;
			btnMarkRead.Enabled = post != null && !post.Read;

			if(post == null)
			{
				lblFeed.Text = "";
				lblPosition.Text = "";
				lnkTitle.Text = "No new items to display";
				lnkTitle.LinkArea = new LinkArea(0, 0);
				txtBody.Text = "";
				btnClip.Text = "Clip";
				return;
			}

			post.IsNew = false;
			lblFeed.Text = post.FeedTitle;
			lblPosition.Text = (currentIndex + 1) + " of " + posts.Count + (post.Read ? " (read)" : "");
			lnkTitle.Text = post.Title.Length > 0 ? post.Title : post.Link;
			lnkTitle.LinkArea = new LinkArea(0, post.Link.Length > 0 ? lnkTitle.Text.Length : 0);
			btnClip.Text = post.Clipped ? "Unclip" : "Clip";

			txtBody.Visible = options.DisplayOption != DisplayType.HEADLINE;
			string text = PlainText(post.Description);
			if(options.DisplayOption == DisplayType.SUMMARY && text.Length > SUMMARY_LENGTH)
			{
				int cut = text.LastIndexOf(' ', SUMMARY_LENGTH);
				text = text.Substring(0, cut > 0 ? cut : SUMMARY_LENGTH) + "...";
			}
			txtBody.Text = text;
		}

		/// <summary>
		/// The text of a post's HTML description: tags dropped, entities decoded, spaces joined.
		/// </summary>
		private static string PlainText(string html)
		{
			string text = Regex.Replace(html, "<(br|p|/p|div|/div)[^>]*>", "\r\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, "<[^>]*>", "");
			text = WebUtility.HtmlDecode(text);
			text = Regex.Replace(text, "[ \t]+", " ");
			text = Regex.Replace(text, "(\\s*\r\n\\s*)+", "\r\n");
			return text.Trim();
		}

		private void btnPrevious_Click(object sender, EventArgs e)
		{
			interacted = true;
			if(currentIndex > 0)
				currentIndex--;
			ShowPost();
		}

		private void btnNext_Click(object sender, EventArgs e)
		{
			interacted = true;
			if(currentIndex < posts.Count - 1)
				currentIndex++;
			ShowPost();
		}

		/// <summary>
		/// Clips or unclips the post shown. Undoing a clip made since the reader was shown only
		/// takes it off ClippedPosts.
		/// </summary>
		private void btnClip_Click(object sender, EventArgs e)
		{
			PostItem post = CurrentPost;
			if(post == null)
				return;
			interacted = true;
			post.Clipped = !post.Clipped;
			if(post.Clipped)
			{
				unClippedPosts.Remove(post.PostID);
				ClippedPost clip = new ClippedPost();
				clip.postId = post.PostID;
				clip.feedId = post.FeedID;
				clippedPosts.Add(clip);
			}
			else
			{
				ClippedPost clip = null;
				foreach(ClippedPost c in clippedPosts)
				{
					if(c.postId == post.PostID)
						clip = c;
				}
				if(clip != null)
					clippedPosts.Remove(clip);
				else
					unClippedPosts.Add(post.PostID);
			}
			ShowPost();
		}

		private void btnMarkRead_Click(object sender, EventArgs e)
		{
			PostItem post = CurrentPost;
			if(post == null)
				return;
			interacted = true;
			post.Read = true;
			if(currentIndex < posts.Count - 1)
				currentIndex++;
			ShowPost();
		}

		private void lnkTitle_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			PostItem post = CurrentPost;
			if(post == null || post.Link.Length == 0)
				return;
			interacted = true;
			Process.Start("iexplore.exe", post.Link);
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			HideReader();
		}
		#endregion

		/// <summary>
		/// A date as the status line and tray tooltip show it: "Today 3:05 PM", "Yesterday 3:05 PM"
		/// or the short date and time.
		/// </summary>
		public static string GetDateTimeString(DateTime dateTime)
		{
			if(dateTime.Date == DateTime.Today)
				return "Today " + dateTime.ToShortTimeString();
			if(dateTime.Date == DateTime.Today.AddDays(-1))
				return "Yesterday " + dateTime.ToShortTimeString();
			return dateTime.ToShortDateString() + " " + dateTime.ToShortTimeString();
		}

		private void InitializeComponent()
		{
			this.lblFeed = new Label();
			this.lblPosition = new Label();
			this.lnkTitle = new LinkLabel();
			this.txtBody = new TextBox();
			this.btnPrevious = new Button();
			this.btnNext = new Button();
			this.btnClip = new Button();
			this.btnMarkRead = new Button();
			this.btnClose = new Button();
			this.SuspendLayout();
			// 
			// lblFeed
			// 
			this.lblFeed.Font = new Font(this.Font, FontStyle.Bold);
			this.lblFeed.Location = new Point(8, 8);
			this.lblFeed.Name = "lblFeed";
			this.lblFeed.Size = new Size(240, 16);
			this.lblFeed.AutoEllipsis = true;
			// 
			// lblPosition
			// 
			this.lblPosition.Location = new Point(248, 8);
			this.lblPosition.Name = "lblPosition";
			this.lblPosition.Size = new Size(84, 16);
			this.lblPosition.TextAlign = ContentAlignment.TopRight;
			// 
			// lnkTitle
			// 
			this.lnkTitle.Location = new Point(8, 28);
			this.lnkTitle.Name = "lnkTitle";
			this.lnkTitle.Size = new Size(324, 32);
			this.lnkTitle.AutoEllipsis = true;
			this.lnkTitle.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkTitle_LinkClicked);
			// 
			// txtBody
			// 
			this.txtBody.Location = new Point(8, 62);
			this.txtBody.Multiline = true;
			this.txtBody.Name = "txtBody";
			this.txtBody.ReadOnly = true;
			this.txtBody.ScrollBars = ScrollBars.Vertical;
			this.txtBody.Size = new Size(324, 126);
			this.txtBody.TabStop = false;
			// 
			// btnPrevious
			// 
			this.btnPrevious.Location = new Point(8, 196);
			this.btnPrevious.Name = "btnPrevious";
			this.btnPrevious.Size = new Size(32, 24);
			this.btnPrevious.Text = "<";
			this.btnPrevious.Click += new EventHandler(this.btnPrevious_Click);
			// 
			// btnNext
			// 
			this.btnNext.Location = new Point(44, 196);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new Size(32, 24);
			this.btnNext.Text = ">";
			this.btnNext.Click += new EventHandler(this.btnNext_Click);
			// 
			// btnClip
			// 
			this.btnClip.Location = new Point(100, 196);
			this.btnClip.Name = "btnClip";
			this.btnClip.Size = new Size(70, 24);
			this.btnClip.Text = "Clip";
			this.btnClip.Click += new EventHandler(this.btnClip_Click);
			// 
			// btnMarkRead
			// 
			this.btnMarkRead.Location = new Point(174, 196);
			this.btnMarkRead.Name = "btnMarkRead";
			this.btnMarkRead.Size = new Size(80, 24);
			this.btnMarkRead.Text = "Mark Read";
			this.btnMarkRead.Click += new EventHandler(this.btnMarkRead_Click);
			// 
			// btnClose
			// 
			this.btnClose.Location = new Point(262, 196);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(70, 24);
			this.btnClose.Text = "Close";
			this.btnClose.Click += new EventHandler(this.btnClose_Click);
			// 
			// TrayReader
			// 
			this.ClientSize = new Size(340, 228);
			this.ControlBox = false;
			this.Controls.Add(this.lblFeed);
			this.Controls.Add(this.lblPosition);
			this.Controls.Add(this.lnkTitle);
			this.Controls.Add(this.txtBody);
			this.Controls.Add(this.btnPrevious);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnClip);
			this.Controls.Add(this.btnMarkRead);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "TrayReader";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "GarbeBex Desktop Notifier";
			this.TopMost = true;
			this.ResumeLayout(false);
		}
	}
}
