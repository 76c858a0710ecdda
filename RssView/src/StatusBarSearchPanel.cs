using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Rss.Model;

namespace Rss.View {

	/// <summary>Custom statusbar panel that implements a text box for search.</summary>
	[DescriptionAttribute("A StatusPanel TextBox for entering search terms")]
	public class StatusBarSearchPanel : System.Windows.Forms.StatusBarPanel {

		private EventHandler uiChangedEventHandler = null;
		public event EventHandler Changed {
			add { uiChangedEventHandler += value; }
			remove { uiChangedEventHandler -= value; }
		}

		private System.Windows.Forms.TextBox searchBox;
		private System.Windows.Forms.PictureBox searchIcon;
		private System.Windows.Forms.PictureBox cancelIcon;
		private System.Windows.Forms.Panel backdrop;

		private Timer timer;
		/// <summary>
		/// Set around code that writes the text box, so placeholder and clear writes neither start
		/// the timer nor change the cancel icon.
		/// </summary>
		private bool ignoreTextChange = false;

		private ContextMenu menu;
		private MenuItem miChannel;
		private MenuItem miHeadline;
		private MenuItem miTitle;
		private MenuItem miDescription;
		private MenuItem miLiteral;
		private MenuItem miBoolean;

		/// <summary>
		/// The committed search terms; "" means no search, even while the box shows "Search".
		/// </summary>
		private string keywords = "";

		/// <summary>
		/// In milliseconds; it is read only when the timer is first created.
		/// </summary>
		private int changeDelay = 1000;


		/// <summary>Create a new StatusBarSearchPanel.</summary>
		/// <param name="parent">The Control to which the panel belongs.</param>
		public StatusBarSearchPanel(System.Windows.Forms.StatusBar parent)
			: base() {
			searchIcon = new System.Windows.Forms.PictureBox();
			searchBox = new System.Windows.Forms.TextBox();
			cancelIcon = new System.Windows.Forms.PictureBox();
			backdrop = new System.Windows.Forms.Panel();

			// configure panel
			base.BeginInit();
			this.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.MinWidth = 120;
			this.Width = 120;
			this.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			this.Text = "searchPanel";

			// configure search icon
			System.Drawing.Icon iconImage = new System.Drawing.Icon(this.GetType(), "search.ico");
			searchIcon.Image = iconImage.ToBitmap();
			searchIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			searchIcon.Dock = System.Windows.Forms.DockStyle.Left;
			searchIcon.TabStop = false;
			searchIcon.Width = iconImage.Width;
			searchIcon.MouseDown += new MouseEventHandler(this.OnSearchIconMouseDown);

			// configure menu
			miChannel = new MenuItem("Channel");
			miHeadline = new MenuItem("Headline");
			miTitle = new MenuItem("Title");
			miDescription = new MenuItem("Description");
			miLiteral = new MenuItem("Exact phrase");
			miBoolean = new MenuItem("Boolean");
			MenuItem[] items = new MenuItem[] { miChannel, miHeadline, new MenuItem("-"),
				miTitle, miDescription, new MenuItem("-"), miLiteral, miBoolean };

			miChannel.Checked = false; // order is important
			miChannel.Click += new EventHandler(this.OnChannelOrHeadlineClick);
			miChannel.RadioCheck = true;

			// Channel and Headline act as a radio pair, and Headline is the default.
			miHeadline.Checked = true;
			miHeadline.Click += new EventHandler(this.OnChannelOrHeadlineClick);
			miHeadline.RadioCheck = true;

			// Title and Description toggle independently, and both start on.
			miTitle.Checked = true;
			miTitle.Click += new EventHandler(this.OnTitleOrDescriptionClick);
			miTitle.RadioCheck = false;

			miDescription.Checked = true;
			miDescription.Click += new EventHandler(this.OnTitleOrDescriptionClick);
			miDescription.RadioCheck = false;

			miLiteral.Checked = true;
			miLiteral.RadioCheck = true;

			// turn off boolean for the initial release
			miBoolean.Enabled = false;
			miBoolean.RadioCheck = true;

			menu = new ContextMenu(items);

			// configure search box
			searchBox.AutoSize = false;
			searchBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			searchBox.Dock = DockStyle.Fill;
			searchBox.Left = searchIcon.Right;
			searchBox.Name = "searchBox";
			// Placeholder text only; keywords stays "" until the timer or a lost focus commits the
			// typed text.
			searchBox.Text = "Search";
			searchBox.TabIndex = 2;
			searchBox.WordWrap = false;
			searchBox.LostFocus += new EventHandler(this.OnSearchBoxLostFocus);
			searchBox.GotFocus += new EventHandler(this.OnSearchBoxGotFocus);
			searchBox.TextChanged += new EventHandler(this.OnSearchBoxTextChanged);
			searchBox.KeyUp += new KeyEventHandler(this.OnSearchBoxKeyUp);

			// configure cancel icon (need to do after search box for Z-order)
			iconImage = new System.Drawing.Icon(this.GetType(), "cancel.ico");
			cancelIcon.Image = iconImage.ToBitmap();
			cancelIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			cancelIcon.Dock = DockStyle.Right;
			cancelIcon.TabStop = false;
			cancelIcon.Visible = false;
			cancelIcon.Width = 16;
			cancelIcon.Click += new EventHandler(this.OnCancelIconClick);

			// end configuration
			base.EndInit();

			// configure backdrop (must do after panel config)
			backdrop.Name = "StatusBarSearchPanel.backdrop";
			backdrop.BackColor = searchBox.BackColor;
			backdrop.ForeColor = searchBox.ForeColor;
			// Insets the docked children, 3 px on the left and 2 px on the other sides.
			backdrop.DockPadding.Left = 3;
			backdrop.DockPadding.Top = 2;
			backdrop.DockPadding.Bottom = 2;
			backdrop.DockPadding.Right = 2;
			backdrop.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			backdrop.Visible = false;

			// arrange control layout
			backdrop.Controls.Add(searchBox);
			// Docked controls are laid out from the last added to the first, so the icons claim
			// their edges before the Fill box takes the rest.
			backdrop.Controls.Add(searchIcon);
			backdrop.Controls.Add(cancelIcon);

			// add search panel to parent so it has a message window handle
			parent.Controls.Add(backdrop);

			// search panel doesn't receive re-draw messages, so listen for parent's
			parent.DrawItem += new StatusBarDrawItemEventHandler(this.OnDrawItem);

			this.InitializeComponent();
		}

		// bogus code to quell C# compiler warning
		private System.ComponentModel.Container components = null;

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>Required method for Designer support - do not modify
		/// the contents of this method with the code editor.</summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}



		// event processing

		/// <summary>Drawing.</summary>
		private void OnDrawItem(object sender, StatusBarDrawItemEventArgs sbdievent) {
			// The parent's DrawItem is shared by all of its owner-drawn panels.
			if (sbdievent.Panel != this) {
				return;
			}
			
			// resize panel control to fit within panel
			System.Drawing.Graphics gr = sbdievent.Graphics;
			System.Drawing.Rectangle vcb = System.Drawing.Rectangle.Intersect(System.Drawing.Rectangle.Truncate(gr.VisibleClipBounds), sbdievent.Bounds);	// Mono does not clip to the panel
			backdrop.Location = vcb.Location;
			backdrop.Height = vcb.Height;
			backdrop.Width = vcb.Width;

			// force draw
			if (!backdrop.Visible) {
				backdrop.Visible = true;
			}
		}



		// properties

		/// <summary>Gets or sets whether the search box is enabled.</summary>
		public bool Enabled {
			get {
				return backdrop.Enabled;
			}
			set {
				backdrop.Enabled = value;
			}
		}

		/// <summary>Gets or sets whether the search box is visible.</summary>
		public bool Visible {
			get {
				return backdrop.Visible;
			}
			set {
				backdrop.Visible = value;
			}
		}
		/// <summary>Gets or sets the background colour of the search box and backdrop.</summary>
		public Color BackColor {
			get {
				return backdrop.BackColor;
			}
			set {
				backdrop.BackColor = value;
				searchBox.BackColor = value;
			}
		}
		/// <summary>Gets or sets the foreground colour of the search box and backdrop.</summary>
		public Color ForeColor {
			get {
				return backdrop.ForeColor;
			}
			set {
				backdrop.ForeColor = value;
				searchBox.ForeColor = value;
			}
		}

		/// <summary>Gets or sets the search keywords.</summary>
		public string Keywords {
			get {
				return keywords;
			}
			set {
				this.keywords = value;
				// "" shows the placeholder, and null throws here. This raises no Changed itself;
				// the keywords write starts the timer only if the box has focus.
				if (keywords.Length > 0) {
					this.searchBox.Text = value;
				} else {
					ignoreTextChange = true;
					this.searchBox.Text = "Search";
					this.cancelIcon.Visible = false;
					ignoreTextChange = false;
				}
			}
		}

		/// <summary>Gets or sets the search criteria.</summary>
		public SearchCriteria Criteria {
			get {
				SearchCriteria sc = new SearchCriteria();
				sc.SearchChannel = this.miChannel.Checked;
				sc.SearchHeadline = this.miHeadline.Checked;
				sc.SearchTitle = this.miTitle.Checked;
				sc.SearchDescription = this.miDescription.Checked;
				sc.Keywords = this.Keywords;
				// ExactMatch is the inverse of the Boolean item.
				sc.ExactMatch = !this.miBoolean.Checked;
				return sc;
			}
			set {
				// Values are copied as given, so the Channel/Headline exclusivity depends on the
				// caller. No Changed is raised.
				this.miChannel.Checked = value.SearchChannel;
				this.miHeadline.Checked = value.SearchHeadline;
				this.miTitle.Checked = value.SearchTitle;
				this.miDescription.Checked = value.SearchDescription;
				this.Keywords = value.Keywords;
				this.miBoolean.Checked = !value.ExactMatch;
			}
		}

		/// <summary>Gets or sets the delay time between when searching commences.</summary>
		public int ChangeDelay {
			get {
				return changeDelay;
			}
			set {
				changeDelay = value;
			}
		}



		/// <summary>
		/// Every call restarts the countdown. With a 1000 ms delay and keys 300 ms apart, the
		/// search runs 1000 ms after the last key.
		/// </summary>
		private void StartTimer() {
			if (timer == null) {
				timer = new Timer();
				// Later ChangeDelay changes don't reach a timer that already exists.
				timer.Interval = this.ChangeDelay;
				timer.Tick += new EventHandler(this.OnTimerTick);
			} else {
				if (timer.Enabled) {
					timer.Stop();
				}
			}
			timer.Start();
		}

		private void StopTimer() {
			if (timer != null) {
				if (timer.Enabled) {
					timer.Stop();
				}
			}
		}

		private void OnTimerTick(Object sender, System.EventArgs e) {
			// Stop first so each pause in typing yields exactly one Changed.
			this.StopTimer();
			this.keywords = this.searchBox.Text;
			this.OnChanged(EventArgs.Empty);
		}

		private void OnSearchIconMouseDown(object sender, MouseEventArgs e) {
			if (this.searchBox.CanFocus) { // force textbox to commit new value
				this.searchBox.Focus();
			}
			// Opens the menu at the icon's left edge, along the backdrop's bottom.
			this.menu.Show(backdrop, new Point(searchIcon.Left, backdrop.Bottom));
		}

		private void OnChannelOrHeadlineClick(object sender, EventArgs e) {
			MenuItem mi = sender as MenuItem;
			// Clicking the item that is already checked still raises Changed.
			if (mi == miChannel) {
				miChannel.Checked = true;
				miHeadline.Checked = false;
			}
			if (mi == miHeadline) {
				miHeadline.Checked = true;
				miChannel.Checked = false;
			}
			this.OnChanged(System.EventArgs.Empty);
		}

		private void OnTitleOrDescriptionClick(object sender, EventArgs e) {
			(sender as MenuItem).Checked = !(sender as MenuItem).Checked;
			this.OnChanged(System.EventArgs.Empty);
		}

		/// <summary>Clear grey text if contains nothing.</summary>
		private void OnSearchBoxGotFocus(object sender, EventArgs e) {
			// Committed terms stay in the box; only the placeholder is cleared.
			if (keywords.Length == 0) {
				ignoreTextChange = true;
				this.searchBox.Text = "";
				this.cancelIcon.Visible = false;
				ignoreTextChange = false;
			}
		}

		/// <summary>Show grey text if contains nothing.</summary>
		private void OnSearchBoxLostFocus(object sender, EventArgs e) {
			bool execSearch = false;
			// A running timer means typed text isn't committed yet. Commit it now rather than lose
			// it.
			if (timer != null && timer.Enabled) {
				this.StopTimer();
				this.keywords = this.searchBox.Text;
				execSearch = true;
			}
			// This check runs after the commit above, so typed text is never replaced by the
			// placeholder.
			if (keywords.Length == 0) {
				ignoreTextChange = true;
				this.searchBox.Text = "Search";
				ignoreTextChange = false;
			}
			// Changed is raised last, once the box text is settled.
			if (execSearch) {
				this.OnChanged(System.EventArgs.Empty);
			}
		}

		private void OnSearchBoxTextChanged(object sender, System.EventArgs e) {
			// can get here as a function of grey word
			if (ignoreTextChange) {
				return;
			}

			// show cancel icon regardless of focus
			this.cancelIcon.Visible = this.searchBox.Text.Length > 0;

			// only search if you have focus (rule out manually settings)
			if (this.searchBox.Focused) {
				this.StartTimer(); // will generate Changed event if reach timeout
			}
		}

		private void OnSearchBoxKeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
			// Escape clears the box and, if a search was committed, cancels it.
			if (e.KeyCode == Keys.Escape) {
				this.ResetSearch();
			}
		}

		/// <summary>Raises the Changed event.</summary>
		/// <param name="e">A EventArgs that contains the event data.</param>
		private void OnChanged(EventArgs e) {
			if (uiChangedEventHandler != null) {
				uiChangedEventHandler(this, e);
			}
		}

		private void OnCancelIconClick(object sender, System.EventArgs e) {
			this.ResetSearch();
		}

		private void ResetSearch() {
			// Stop first so a pending tick can't recommit the text being cleared.
			StopTimer();
			ignoreTextChange = true;
			this.searchBox.Text = "";
			this.cancelIcon.Visible = false;
			ignoreTextChange = false;
			if (this.searchBox.CanFocus) { // force textbox to commit new value
				this.searchBox.Focus();
			}
			// Changed is raised only if a search was committed, so resetting an empty box raises
			// nothing.
			if (keywords.Length > 0) {
				this.keywords = "";
				this.OnChanged(EventArgs.Empty);
			}
		}
	}
}
