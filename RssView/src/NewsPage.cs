/*
 * The main news view: a tree of categories (RssService) and their channels, a headline list for
 * the selected channel, and a preview of whatever is selected. UpdateForm rebuilds the tree and
 * the list from Subs, filtered by the general preferences, and restores the selection. The filling
 * flag keeps the selection events raised during rebuilds from running ShowNode again or marking
 * headlines read. OnCommand carries out menu commands by tag, and the Update…Command methods set
 * each command's Enabled state. Refreshes, imports and exports run on worker objects whose fields
 * stay set while they run and are cleared by their completion handlers.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Net.Mail;
using System.Threading;
using System.Windows.Forms;
using Groove;
using Obvenia.Windows.Forms;
using Rss.Controller;
using Rss.Model;

namespace Rss.View
{
	/// <summary>
	/// The main page: the category and channel tree, the headline list of the selected channel and
	/// the preview of the selected entity.
	/// </summary>
	public class NewsPage : TabPageBase
	{
		public class RefreshEventArgs : EventArgs
		{
		}

		public delegate void RefreshEventHandler(object sender, NewsPage.RefreshEventArgs e);

		public event RefreshEventHandler RefreshStarted;
		public event RefreshEventHandler Refreshed;

		private TreeView treeView;
		private Splitter treeSplitter;
		private Panel rightPanel;
		private ListView listView;
		private ColumnHeader headlineHeader;
		private ColumnHeader dateHeader;
		private Splitter listSplitter;
		private Panel previewPanel;
		private AddressBar addressBar;
		private AttributeView attributeView;
		private Obvenia.EmbeddedIE.WebBrowser webBrowser;
		private DragDropProvider dragDropProvider;
		private ContextMenu categoryMenu;
		private ContextMenu channelMenu;
		private ContextMenu headlineMenu;
		/// <summary>
		/// Pairs of menu item and command tag that MenuFor collects during InitializeComponent;
		/// ConfigureCommands binds them later.
		/// </summary>
		private ArrayList menuCommands = new ArrayList();
		private StatusBar statusBar;

		private RssService selectedService;
		private RssChannel selectedChannel;
		private RssItem selectedHeadline;
		/// <summary>
		/// Each worker field is set when its job starts and cleared by that job's done or failed
		/// handler; IsBusy and the command updates read these fields.
		/// </summary>
		private NewsWorker newsWorker;
		private ImportWorker importWorker;
		private ExportWorker exportWorker;
		/// <summary>
		/// True while this code changes the tree or the list itself, so OnTreeSelect and
		/// OnHeadlineSelect ignore the events those changes raise.
		/// </summary>
		private bool filling;

		public NewsPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.treeView = new TreeView();
			this.treeSplitter = new Splitter();
			this.rightPanel = new Panel();
			this.listView = new ListView();
			this.headlineHeader = new ColumnHeader();
			this.dateHeader = new ColumnHeader();
			this.listSplitter = new Splitter();
			this.previewPanel = new Panel();
			this.addressBar = new AddressBar();
			this.attributeView = new AttributeView();
			this.webBrowser = new Obvenia.EmbeddedIE.WebBrowser();
			this.dragDropProvider = new DragDropProvider();
			this.categoryMenu = new ContextMenu();
			this.channelMenu = new ContextMenu();
			this.headlineMenu = new ContextMenu();
			this.SuspendLayout();
			// 
			// treeView
			// 
			this.treeView.AllowDrop = true;
			this.treeView.Dock = DockStyle.Left;
			this.treeView.HideSelection = false;
			this.treeView.Name = "treeView";
			this.treeView.Width = 220;
			this.treeView.AfterSelect += new TreeViewEventHandler(this.OnTreeSelect);
			this.treeView.MouseUp += new MouseEventHandler(this.OnTreeMouseUp);
			this.dragDropProvider.SetAllowMoveChannel(this.treeView, true);
			this.dragDropProvider.SetAllowDropChannelUrl(this.treeView, true);
			this.treeSplitter.Dock = DockStyle.Left;
			this.treeSplitter.SplitterMoved += new SplitterEventHandler(this.OnSplitterMoved);
			// 
			// listView
			// 
			this.headlineHeader.Text = "Headline";
			this.headlineHeader.Width = 360;
			this.dateHeader.Text = "Date";
			this.dateHeader.Width = 140;
			this.listView.Columns.AddRange(new ColumnHeader[] { this.headlineHeader, this.dateHeader });
			this.listView.Dock = DockStyle.Top;
			this.listView.FullRowSelect = true;
			this.listView.HideSelection = false;
			this.listView.MultiSelect = false;
			this.listView.Name = "headlineList";
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.ContextMenu = this.headlineMenu;
			this.listView.SelectedIndexChanged += new EventHandler(this.OnHeadlineSelect);
			this.listView.DoubleClick += new EventHandler(this.OnHeadlineDoubleClick);
			this.listSplitter.Dock = DockStyle.Top;
			this.listSplitter.SplitterMoved += new SplitterEventHandler(this.OnSplitterMoved);
			// 
			// preview
			// 
			this.addressBar.Dock = DockStyle.Top;
			this.addressBar.Name = "addressBar";
			this.addressBar.splitter.SplitterMoved += new SplitterEventHandler(this.OnSplitterMoved);
			this.attributeView.Dock = DockStyle.Bottom;
			this.attributeView.Height = 60;
			this.attributeView.Name = "attributeView";
			this.webBrowser.Dock = DockStyle.Fill;
			this.webBrowser.Name = "webBrowser";
			this.previewPanel.Dock = DockStyle.Fill;
			this.previewPanel.Controls.Add(this.webBrowser);
			this.previewPanel.Controls.Add(this.attributeView);
			this.previewPanel.Controls.Add(this.addressBar);
			this.rightPanel.Dock = DockStyle.Fill;
			this.rightPanel.Controls.Add(this.previewPanel);
			this.rightPanel.Controls.Add(this.listSplitter);
			this.rightPanel.Controls.Add(this.listView);
			// 
			// context menus
			// 
			this.categoryMenu.MenuItems.AddRange(new MenuItem[] {
				MenuFor("New Channel...", "CmdCategoryNewChannel"), MenuFor("Get Headlines", "CmdCategoryGetHeadlines"),
				MenuFor("Mark All Read", "CmdCategoryMarkRead"), MenuFor("Mark All Unread", "CmdCategoryMarkUnread"),
				MenuFor("Export...", "CmdCategoryExport"), new MenuItem("-"),
				MenuFor("Delete", "CmdDelete"), MenuFor("Properties", "CmdProperties") });
			this.channelMenu.MenuItems.AddRange(new MenuItem[] {
				MenuFor("Get Headlines", "CmdChannelGetHeadlines"), MenuFor("Mark All Read", "CmdChannelMarkRead"),
				MenuFor("Mark All Unread", "CmdChannelMarkUnread"), MenuFor("Open in Browser", "CmdChannelBrowse"),
				MenuFor("Validate", "CmdChannelValidate"), new MenuItem("-"),
				MenuFor("Delete", "CmdDelete"), MenuFor("Properties", "CmdProperties") });
			this.headlineMenu.MenuItems.AddRange(new MenuItem[] {
				MenuFor("Read Article", "CmdHeadlineRead"), MenuFor("Open in Browser", "CmdHeadlineBrowse"),
				MenuFor("Add Comment", "CmdHeadlineAddComment"), MenuFor("Send by Email...", "CmdHeadlineSend"),
				MenuFor("Send to Groove...", "CmdHeadlineSendToGroove"), new MenuItem("-"),
				MenuFor("Mark Read", "CmdHeadlineMarkRead"), MenuFor("Mark Unread", "CmdHeadlineMarkUnread") });
			// 
			// NewsPage
			// 
			this.Controls.Add(this.rightPanel);
			this.Controls.Add(this.treeSplitter);
			this.Controls.Add(this.treeView);
			this.Name = "NewsPage";
			this.Size = new Size(788, 401);
			this.ResumeLayout(false);
		}

		private MenuItem MenuFor(string text, string tag)
		{
			MenuItem item = new MenuItem(text);
			// The command is not known yet, so the tag is kept until ConfigureCommands can look it
			// up in the CommandManager.
			menuCommands.Add(new object[] { item, tag });
			return item;
		}

		#region Properties

		public RssService SelectedService
		{
			get { return selectedService; }
			set
			{
				selectedService = value;
				// For a value that is not in the tree, FindNode returns null and SelectNode does
				// nothing, so only the field changes.
				SelectNode(FindNode(value));
			}
		}

		public RssChannel SelectedChannel
		{
			get { return selectedChannel; }
			set
			{
				selectedChannel = value;
				SelectNode(FindNode(value));
			}
		}

		public RssItem SelectedHeadline
		{
			get { return selectedHeadline; }
			set
			{
				selectedHeadline = value;
				foreach (ListViewItem lvi in listView.Items)
					lvi.Selected = value != null && lvi.Tag == value;
			}
		}

		public bool RefreshInProgress
		{
			// A refresh counts as running while newsWorker is set; StartRefresh sets it and
			// OnRefreshDone clears it.
			get { return newsWorker != null; }
		}

		public bool IsBusy
		{
			get { return newsWorker != null || importWorker != null || exportWorker != null; }
		}

		public int UnreadCount
		{
			get
			{
				int count = 0;
				// Counts unread items across all channels, whatever the view filters hide; with no
				// subscriptions loaded the result is 0.
				if (Subs != null)
					foreach (RssService service in Subs.Services)
						foreach (RssChannel channel in service.Channels)
							count += channel.GetUnreadItems().Count;
				return count;
			}
		}

		public bool HasUnreadHeadlines
		{
			get { return UnreadCount > 0; }
		}

		#endregion

		#region Setup

		public override void ConfigureStatusBar(StatusBar statusBar)
		{
			base.ConfigureStatusBar(statusBar);
			this.statusBar = statusBar;
			// The search and age panels start from the saved filters; a change in either is saved
			// and rebuilds the view.
			statusBar.SearchPanel.Criteria = Prefs.General.SearchCriteria;
			statusBar.SearchPanel.Changed += new EventHandler(OnSearchChanged);
			// The age panel's index and the AgeGroup enumeration are cast into each other, so
			// their orders must agree.
			statusBar.AgePanel.SelectedIndex = (int)Prefs.General.FilterAgeGroup;
			statusBar.AgePanel.Changed += new EventHandler(OnAgeChanged);
		}

		private void OnSearchChanged(object sender, EventArgs e)
		{
			Prefs.General.SearchCriteria = statusBar.SearchPanel.Criteria;
			UpdateForm();
		}

		private void OnAgeChanged(object sender, EventArgs e)
		{
			Prefs.General.FilterAgeGroup = (RssEntity.AgeGroup)statusBar.AgePanel.SelectedIndex;
			UpdateForm();
		}

		/// <summary>The context menu items run the same commands as the main menu.</summary>
		public void ConfigureCommands(CommandManager cmdMgr)
		{
			foreach (object[] pair in menuCommands)
			{
				// A tag with no registered command leaves its menu item unbound.
				Command cmd = cmdMgr.Commands[(string)pair[1]];
				if (cmd != null)
					cmd.CommandInstances.Add(new object[] { pair[0] });
			}
		}

		public override void Initialize()
		{
			GeneralPrefs general = Prefs.General;
			treeView.Font = listView.Font = general.Font;
			treeView.ForeColor = listView.ForeColor = general.TextColor;
			treeView.BackColor = listView.BackColor = general.BackColor;
			// A stored proportion is used only when it lies strictly between 0 and 1: 0.3 on a
			// page 788 wide gives a tree 236 wide, while 0 keeps the width of 220 set above.
			if (general.Split1Proportion > 0 && general.Split1Proportion < 1)
				treeView.Width = (int)(Width * general.Split1Proportion);
			if (general.Split2Proportion > 0 && general.Split2Proportion < 1)
				listView.Height = (int)(Height * general.Split2Proportion);
			addressBar.SplitPosition = general.AddressBarSplitPosition;
			UpdateForm();
		}

		/// <summary>Keeps the layout in the preferences, which NewsDesk saves.</summary>
		private void OnSplitterMoved(object sender, SplitterEventArgs e)
		{
			// Stored as fractions of the page size so the layout scales with the window; a tree
			// 236 wide on a page 788 wide stores about 0.3.
			Prefs.General.Split1Proportion = (float)treeView.Width / Width;
			Prefs.General.Split2Proportion = (float)listView.Height / Height;
			Prefs.General.AddressBarSplitPosition = addressBar.SplitPosition;
		}

		#endregion

		#region Tree and list

		/// <summary>
		/// Searches only two levels, categories and then their channels, comparing Tag by
		/// reference; a null tag gives null.
		/// </summary>
		private TreeNode FindNode(object tag)
		{
			if (tag == null)
				return null;
			foreach (TreeNode serviceNode in treeView.Nodes)
			{
				if (serviceNode.Tag == tag)
					return serviceNode;
				foreach (TreeNode channelNode in serviceNode.Nodes)
					if (channelNode.Tag == tag)
						return channelNode;
			}
			return null;
		}

		/// <summary>Rebuilds the tree and the list from the subscriptions, keeping the selection.</summary>
		public void UpdateForm()
		{
			if (Subs == null || Prefs == null)
				return;
			// The selection and each category's expanded state are captured first, because Clear
			// discards the nodes that hold them.
			RssService service = selectedService;
			RssChannel channel = selectedChannel;
			RssItem headline = selectedHeadline;
			Hashtable expanded = new Hashtable();
			foreach (TreeNode n in treeView.Nodes)
				expanded[n.Tag] = n.IsExpanded;

			filling = true;
			treeView.BeginUpdate();
			treeView.Nodes.Clear();
			foreach (RssService s in Subs.Services)
			{
				// Categories and channels that fail the current filter are left out; a category
				// that passes is shown even when none of its channels do.
				if (!s.SatisfiesCriteria(Prefs.General))
					continue;
				TreeNode serviceNode = new TreeNode(s.AnnotatedTitle());
				serviceNode.Tag = s;
				foreach (RssChannel c in s.Channels)
				{
					if (!c.SatisfiesCriteria(Prefs.General))
						continue;
					TreeNode channelNode = new TreeNode(c.AnnotatedTitle);
					channelNode.Tag = c;
					if (c.Unread)
						channelNode.NodeFont = new Font(treeView.Font, FontStyle.Bold);
					serviceNode.Nodes.Add(channelNode);
				}
				treeView.Nodes.Add(serviceNode);
				if (!expanded.ContainsKey(s) || (bool)expanded[s])
					serviceNode.Expand();
			}
			treeView.EndUpdate();

			// Falls back to the category when the channel is filtered out or gone; when neither is
			// in the tree, nothing is selected.
			TreeNode selected = FindNode(channel) ?? FindNode(service);
			treeView.SelectedNode = selected;
			selectedService = service;
			// When the category node or nothing was selected, the channel is dropped, so
			// FillHeadlines leaves the list empty.
			selectedChannel = selected == null || selected.Tag is RssService ? null : channel;
			FillHeadlines();
			// Set again because FillHeadlines clears it, and restoring the headline must not mark
			// it read.
			filling = true;
			// The earlier headline comes back only if it is still listed after filtering.
			SelectedHeadline = ListHolds(headline) ? headline : null;
			filling = false;
		}

		private bool ListHolds(RssItem item)
		{
			foreach (ListViewItem lvi in listView.Items)
				if (lvi.Tag == item)
					return true;
			return false;
		}

		private void FillHeadlines()
		{
			filling = true;
			listView.BeginUpdate();
			listView.Items.Clear();
			if (selectedChannel != null)
			{
				foreach (RssItem item in selectedChannel.Items)
				{
					if (!item.SatisfiesCriteria(Prefs.General))
						continue;
					ListViewItem lvi = new ListViewItem(new string[] {
						item.AnnotatedTitle(Prefs.General.ShowRelativeAge, 0), item.HttpLastModified.ToString("g") });
					lvi.Tag = item;
					// Unread headlines are bold, like the unread channels in the tree.
					if (item.Unread)
						lvi.Font = new Font(listView.Font, FontStyle.Bold);
					listView.Items.Add(lvi);
				}
			}
			listView.EndUpdate();
			filling = false;
		}

		private void OnTreeSelect(object sender, TreeViewEventArgs e)
		{
			// Skipped during rebuilds; a click by the user shows the node and resets the headline
			// selection.
			if (!filling)
				ShowNode(e.Node);
		}

		/// <summary>Selects the node and shows it, whether or not the tree reports the change.</summary>
		private void SelectNode(TreeNode node)
		{
			if (node == null)
				return;
			// filling hides any AfterSelect this raises, and ShowNode then runs once directly, so
			// the preview updates even when the node was already selected and no event fires.
			filling = true;
			treeView.SelectedNode = node;
			filling = false;
			ShowNode(node);
		}

		private void ShowNode(TreeNode node)
		{
			// A category node clears the channel, which leaves the list empty, and previews the
			// category; a channel node takes its category from the parent node.
			if (node.Tag is RssService)
			{
				selectedService = (RssService)node.Tag;
				selectedChannel = null;
				selectedHeadline = null;
				FillHeadlines();
				Preview(selectedService, selectedService.ToHtml());
			}
			else
			{
				selectedService = (RssService)node.Parent.Tag;
				selectedChannel = (RssChannel)node.Tag;
				selectedHeadline = null;
				FillHeadlines();
				string html = selectedChannel.ToHtml();
				// The channel's last error, if there is one, is appended HTML-encoded, so angle
				// brackets in it show as text rather than as markup.
				if (selectedChannel.LastError != null && selectedChannel.LastError != string.Empty)
					html += "<pre>" + System.Net.WebUtility.HtmlEncode(selectedChannel.LastError) + "</pre>";
				Preview(selectedChannel, html);
			}
		}

		private void OnTreeMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
				return;
			TreeNode node = treeView.GetNodeAt(e.X, e.Y);
			if (node == null)
				return;
			// The right-clicked node is selected first so the menu's commands act on it; the
			// AfterSelect this raises updates the selected fields through ShowNode.
			treeView.SelectedNode = node;
			(node.Tag is RssService ? categoryMenu : channelMenu).Show(treeView, new Point(e.X, e.Y));
		}

		/// <summary>Showing a headline marks it read.</summary>
		private void OnHeadlineSelect(object sender, EventArgs e)
		{
			// Skipped during rebuilds so that restoring a headline does not mark it read; an empty
			// selection keeps the previous preview.
			if (filling || listView.SelectedItems.Count == 0)
				return;
			ListViewItem lvi = listView.SelectedItems[0];
			selectedHeadline = (RssItem)lvi.Tag;
			Preview(selectedHeadline, selectedHeadline.ToHtml(selectedChannel));
			if (selectedHeadline.Unread)
			{
				selectedHeadline.Unread = false;
				lvi.Font = listView.Font;
				// Only the channel's node is updated, its title text and its boldness, rather than
				// the whole form.
				RefreshNodeText(selectedChannel);
			}
		}

		private void OnHeadlineDoubleClick(object sender, EventArgs e)
		{
			if (selectedHeadline != null)
				InternetBrowser.Open(Prefs, selectedHeadline.Link);
		}

		private void RefreshNodeText(RssChannel channel)
		{
			TreeNode node = FindNode(channel);
			if (node == null)
				return;
			node.Text = channel.AnnotatedTitle;
			node.NodeFont = channel.Unread ? new Font(treeView.Font, FontStyle.Bold) : treeView.Font;
		}

		private void Preview(RssEntity entity, string html)
		{
			addressBar.Title = entity.Title;
			// A headline shows its article link; categories and channels show their feed link.
			addressBar.Address = entity is RssItem ? entity.Link : entity.RssLink;
			attributeView.Subject = entity;
			webBrowser.RenderHtml(html);
		}

		public void SelectChannel(RssService service, RssChannel channel)
		{
			// Falls back to the category node when the channel is not in the tree.
			SelectNode(FindNode(channel) ?? FindNode(service));
		}

		/// <summary>Selects the next unread headline after the current one, across channels, wrapping.</summary>
		public void SelectNextUnread()
		{
			// Builds a flat list of every headline that passes the filter, in category, then
			// channel, then item order.
			ArrayList all = new ArrayList();
			foreach (RssService s in Subs.Services)
				foreach (RssChannel c in s.Channels)
					foreach (RssItem i in c.Items)
						if (i.SatisfiesCriteria(Prefs.General))
							all.Add(new object[] { s, c, i });
			// Starts after the current headline, or at the first entry when none is selected. With
			// 5 entries and the current one at index 3, the search checks 4, 0, 1, 2, 3; an empty
			// list skips both loops.
			int start = 0;
			for (int k = 0; k < all.Count; k++)
				if (((object[])all[k])[2] == selectedHeadline)
					start = k + 1;
			for (int k = 0; k < all.Count; k++)
			{
				object[] entry = (object[])all[(start + k) % all.Count];
				if (((RssItem)entry[2]).Unread)
				{
					SelectChannel((RssService)entry[0], (RssChannel)entry[1]);
					// Set through the property without filling, so OnHeadlineSelect previews the
					// headline and marks it read.
					SelectedHeadline = (RssItem)entry[2];
					return;
				}
			}
		}

		#endregion

		#region Refresh

		public void UpdateHeadlines(RssChannel channel, bool force)
		{
			// A null channel refreshes every subscription with the given force flag; a single
			// channel is passed to the worker without the flag.
			if (channel == null)
				StartRefresh(new NewsWorker(this, Subs, force));
			else
				StartRefresh(new NewsWorker(this, Subs, channel));
		}

		private void StartRefresh(NewsWorker worker)
		{
			// One refresh at a time: a request made while one is running is dropped, and its
			// worker is never started.
			if (RefreshInProgress)
				return;
			newsWorker = worker;
			worker.Progress += new NewsWorker.ProgressEvent(OnRefreshProgress);
			worker.ChannelUpdated += new NewsWorker.ChannelUpdateEvent(OnChannelUpdated);
			worker.Completed += new EventHandler(OnRefreshDone);
			worker.Cancelled += new EventHandler(OnRefreshDone);
			// All three outcomes end in OnRefreshDone, so newsWorker is cleared however the job
			// ends.
			worker.Failed += new ThreadExceptionEventHandler(OnRefreshDone);
			if (RefreshStarted != null)
				RefreshStarted(this, new RefreshEventArgs());
			// Handlers are attached before Start, so no outcome can be raised before they exist.
			worker.Start();
		}

		public void CancelHeadlineRefresh()
		{
			// Only asks the worker to stop; newsWorker stays set until an outcome handler runs.
			if (newsWorker != null)
				newsWorker.Cancel();
		}

		private void OnRefreshProgress(RssEntity entity)
		{
			Status("Updating " + entity.Title + "...");
		}

		private void OnChannelUpdated(RssService service, RssChannel channel)
		{
			RefreshNodeText(channel);
			// The whole form is rebuilt only for the channel on show, so its list picks up new
			// headlines; other channels get only their node text updated.
			if (channel == selectedChannel)
				UpdateForm();
		}

		private void OnRefreshDone(object sender, EventArgs e)
		{
			// Cleared first, so UpdateForm and the Refreshed handlers see no refresh in progress.
			newsWorker = null;
			Status(null);
			UpdateForm();
			if (Refreshed != null)
				Refreshed(this, new RefreshEventArgs());
		}

		private void Status(string text)
		{
			if (statusBar != null)
				ShowStatus(text == null ? "Ready" : text);
		}

		#endregion

		#region Command updates

		/// <summary>
		/// Disabled while any refresh, import or export is running.
		/// </summary>
		public void UpdateAddChannelsCommand(Command cmd) { cmd.Enabled = !IsBusy; }
		public void UpdateImportCommand(Command cmd) { cmd.Enabled = !IsBusy; }
		public void UpdateGetHeadlinesCommand(Command cmd) { cmd.Enabled = !IsBusy; }
		public void UpdateCancelCommand(Command cmd) { cmd.Enabled = RefreshInProgress; }
		public void UpdateMarkAllCommand(Command cmd) { cmd.Enabled = Subs != null && Subs.Services.Count > 0; }
		public void UpdatePropertiesCommand(Command cmd) { cmd.Enabled = selectedService != null || selectedChannel != null; }
		public void UpdateDeleteCommand(Command cmd) { cmd.Enabled = selectedService != null || selectedChannel != null; }
		public void UpdateViewHideReadCommand(Command cmd)
		{
			cmd.Enabled = true;
			cmd.Checked = Prefs != null && Prefs.General.ViewState == GeneralPrefs.ViewStates.HideRead;
		}
		public void UpdateCategoryNewChannelCommand(Command cmd) { cmd.Enabled = selectedService != null; }
		public void UpdateCategoryGetHeadlinesCommand(Command cmd) { cmd.Enabled = selectedService != null && !IsBusy; }
		public void UpdateCategoryMarkReadCommand(Command cmd) { cmd.Enabled = selectedService != null; }
		public void UpdateCategoryMarkUnreadCommand(Command cmd) { cmd.Enabled = selectedService != null; }
		public void UpdateCategoryExportCommand(Command cmd) { cmd.Enabled = selectedService != null && !IsBusy; }
		public void UpdateChannelGetHeadlinesCommand(Command cmd) { cmd.Enabled = selectedChannel != null && !IsBusy; }
		public void UpdateChannelMarkReadCommand(Command cmd) { cmd.Enabled = selectedChannel != null; }
		public void UpdateChannelMarkUnreadCommand(Command cmd) { cmd.Enabled = selectedChannel != null; }
		public void UpdateChannelBrowseCommand(Command cmd) { cmd.Enabled = selectedChannel != null && selectedChannel.Link != string.Empty; }
		public void UpdateChannelValidateCommand(Command cmd) { cmd.Enabled = selectedChannel != null && selectedChannel.RssLink != string.Empty; }
		public void UpdateHeadlineReadCommand(Command cmd) { cmd.Enabled = HeadlineHasLink; }
		public void UpdateHeadlineBrowseCommand(Command cmd) { cmd.Enabled = HeadlineHasLink; }
		public void UpdateHeadlineSendCommand(Command cmd) { cmd.Enabled = selectedHeadline != null; }
		public void UpdateHeadlineSendToGrooveCommand(Command cmd) { cmd.Enabled = selectedHeadline != null; }
		public void UpdateHeadlineMarkReadCommand(Command cmd) { cmd.Enabled = selectedHeadline != null; }
		public void UpdateHeadlineMarkUnreadCommand(Command cmd) { cmd.Enabled = selectedHeadline != null; }
		public void UpdateHeadlineAddCommentCommand(Command cmd)
		{
			// Needs a comments address that is not empty, because the command opens that address.
			cmd.Enabled = selectedHeadline != null && selectedHeadline.CommentsLink != null && selectedHeadline.CommentsLink != string.Empty;
		}

		private bool HeadlineHasLink
		{
			get { return selectedHeadline != null && selectedHeadline.Link != null && selectedHeadline.Link != string.Empty; }
		}

		#endregion

		#region Commands

		public override void OnCommand(Command cmd)
		{
			// Dispatches on the command's tag; an unknown tag does nothing.
			switch (cmd.Tag)
			{
				case "CmdNewService":
					RssService created = new RssService("New Category");
					// The new category is added only if the dialog is accepted, and it is selected
					// after the rebuild so that its node exists.
					if (EditService(created, "New Category"))
					{
						Subs.Services.Add(created);
						UpdateForm();
						SelectedService = created;
					}
					break;
				case "CmdCategoryNewChannel":
					if (selectedService == null)
						break;
					RssChannel channel = new RssChannel("New Channel");
					if (EditChannel(channel, "New Channel"))
					{
						selectedService.Channels.Add(channel);
						UpdateForm();
						SelectChannel(selectedService, channel);
						// The new channel is selected, then fetched at once with force, so its
						// headlines show as they arrive.
						UpdateHeadlines(channel, true);
					}
					break;
				case "CmdProperties":
					if (selectedChannel != null)
					{
						string oldLink = selectedChannel.RssLink;
						// Headlines are reset and fetched again only when the feed address
						// changed; other edits keep the existing items.
						if (EditChannel(selectedChannel, "Channel Properties") && selectedChannel.RssLink != oldLink)
						{
							selectedChannel.Reset();
							UpdateHeadlines(selectedChannel, true);
						}
					}
					else if (selectedService != null)
						EditService(selectedService, "Category Properties");
					UpdateForm();
					break;
				case "CmdDelete":
					Delete();
					break;
				case "CmdAddChannels":
					AddChannelWizard wizard = new AddChannelWizard(Subs, Prefs, selectedService);
					wizard.ShowDialog(this);
					if (wizard.UpdatedService != null)
					{
						UpdateForm();
						SelectedService = wizard.UpdatedService;
						// The category the wizard added channels to is refreshed at once;
						// StartRefresh drops the request if a refresh is already running.
						StartRefresh(new NewsWorker(this, Subs, wizard.UpdatedService, true));
					}
					break;
				case "CmdImport":
					Import();
					break;
				case "CmdExportAll":
					// Exporting everything offers OPML only; exporting a single category also
					// offers OCS.
					Export(new ArrayList(Subs.Services), false);
					break;
				case "CmdCategoryExport":
					if (selectedService != null)
						Export(new ArrayList(new object[] { selectedService }), true);
					break;
				case "CmdGetHeadlines":
					UpdateHeadlines(null, true);
					break;
				case "CmdCategoryGetHeadlines":
					if (selectedService != null)
						StartRefresh(new NewsWorker(this, Subs, selectedService, true));
					break;
				case "CmdChannelGetHeadlines":
					if (selectedChannel != null)
						UpdateHeadlines(selectedChannel, true);
					break;
				case "CmdMarkAllRead":
				case "CmdMarkAllUnread":
					foreach (RssService s in Subs.Services)
						if (cmd.Tag == "CmdMarkAllRead") s.MarkRead(); else s.MarkUnread();
					UpdateForm();
					break;
				case "CmdCategoryMarkRead":
					if (selectedService != null) selectedService.MarkRead();
					UpdateForm();
					break;
				case "CmdCategoryMarkUnread":
					if (selectedService != null) selectedService.MarkUnread();
					UpdateForm();
					break;
				case "CmdChannelMarkRead":
					if (selectedChannel != null) selectedChannel.MarkRead();
					UpdateForm();
					break;
				case "CmdChannelMarkUnread":
					if (selectedChannel != null) selectedChannel.MarkUnread();
					UpdateForm();
					break;
				case "CmdHeadlineMarkRead":
				case "CmdHeadlineMarkUnread":
					if (selectedHeadline != null)
						selectedHeadline.Unread = cmd.Tag == "CmdHeadlineMarkUnread";
					UpdateForm();
					break;
				case "CmdViewCollapseAll":
					treeView.CollapseAll();
					break;
				case "CmdViewExpandAll":
					treeView.ExpandAll();
					break;
				case "CmdViewHideRead":
					// Toggles between hiding read items and showing all of them; UpdateForm
					// applies the new filter.
					Prefs.General.ViewState = Prefs.General.ViewState == GeneralPrefs.ViewStates.HideRead
						? GeneralPrefs.ViewStates.ShowAll : GeneralPrefs.ViewStates.HideRead;
					UpdateForm();
					break;
				case "CmdChannelBrowse":
					if (selectedChannel != null)
						InternetBrowser.Open(selectedChannel.Link);
					break;
				case "CmdChannelValidate":
					if (selectedChannel != null)
						InternetBrowser.Open(Prefs, "http://feedvalidator.org/check.cgi?url=" + Uri.EscapeDataString(selectedChannel.RssLink));
					break;
				case "CmdHeadlineRead":
					// The headline is marked read only when the browser actually opened.
					if (selectedHeadline != null && InternetBrowser.Open(Prefs, selectedHeadline.Link))
					{
						selectedHeadline.Unread = false;
						UpdateForm();
					}
					break;
				case "CmdHeadlineBrowse":
					if (selectedHeadline != null)
						InternetBrowser.Open(selectedHeadline.Link);
					break;
				case "CmdHeadlineAddComment":
					if (selectedHeadline != null)
						InternetBrowser.Open(Prefs, selectedHeadline.CommentsLink);
					break;
				case "CmdHeadlineSend":
					if (selectedHeadline != null)
						SendByEmail(selectedHeadline);
					break;
				case "CmdHeadlineSendToGroove":
					if (selectedHeadline != null)
						new SendToGrooveDialog(selectedChannel, selectedHeadline).ShowDialog(this);
					break;
			}
		}

		private bool EditService(RssService service, string caption)
		{
			TextBox title = new TextBox(), description = new TextBox();
			title.Text = service.Title;
			description.Text = service.Description;
			FieldsDialog dlg = new FieldsDialog(caption, new string[] { "Title:", "Description:" }, new Control[] { title, description });
			// Check runs when OK is clicked, and the dialog closes only if it returns true;
			// otherwise Require shows the error beside the field.
			dlg.Check = delegate { return dlg.Require(title, title.Text.Trim() != string.Empty, "Enter a title"); };
			if (dlg.ShowDialog(this) != DialogResult.OK)
				return false;
			service.Title = title.Text.Trim();
			service.Description = description.Text;
			return true;
		}

		private bool EditChannel(RssChannel channel, string caption)
		{
			TextBox title = new TextBox(), rssLink = new TextBox(), link = new TextBox(), description = new TextBox();
			ComboBox interval = new ComboBox();
			interval.DropDownStyle = ComboBoxStyle.DropDownList;
			foreach (RssChannel.PublishInterval p in Enum.GetValues(typeof(RssChannel.PublishInterval)))
				interval.Items.Add(RssChannel.ToIntervalName(p));
			// Combo index and enumeration value are converted by cast in both directions.
			interval.SelectedIndex = (int)channel.UpdateInterval;
			title.Text = channel.Title;
			rssLink.Text = channel.RssLink;
			link.Text = channel.Link;
			description.Text = channel.Description;
			FieldsDialog dlg = new FieldsDialog(caption, new string[] { "Title:", "Feed URL:", "Web link:", "Description:", "Update:" },
				new Control[] { title, rssLink, link, description, interval });
			dlg.Check = delegate
			{
				return dlg.Require(title, title.Text.Trim() != string.Empty, "Enter a title")
					&& dlg.Require(rssLink, Uri.IsWellFormedUriString(rssLink.Text.Trim(), UriKind.Absolute), "Enter the address of the RSS feed");
			};
			if (dlg.ShowDialog(this) != DialogResult.OK)
				return false;
			channel.Title = title.Text.Trim();
			channel.RssLink = rssLink.Text.Trim();
			channel.Link = link.Text.Trim();
			channel.Description = description.Text;
			channel.UpdateInterval = (RssChannel.PublishInterval)interval.SelectedIndex;
			return true;
		}

		private void Delete()
		{
			// When both are selected the channel wins, which matches what the tree shows.
			RssEntity target = selectedChannel != null ? (RssEntity)selectedChannel : selectedService;
			if (target == null || MessageBox.Show(this, "Delete \"" + target.Title + "\"?", "Delete",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;
			if (selectedChannel != null)
				Subs.DeleteChannel(selectedService, selectedChannel);
			else
				Subs.DeleteService(selectedService);
			selectedChannel = null;
			selectedHeadline = null;
			// The category is cleared only when it was the item deleted; deleting a channel keeps
			// its category selected.
			if (target == selectedService)
				selectedService = null;
			UpdateForm();
		}

		private void Import()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Title = "Import Channels";
			dlg.Filter = "OCS or OPML files (*.ocs, *.opml, *.rdf, *.xml)|*.ocs;*.opml;*.rdf;*.xml|All Files|*.*";
			if (dlg.ShowDialog(this) != DialogResult.OK)
				return;
			// The imported categories are added to Subs only in OnImportDone, after the worker
			// finishes.
			importWorker = new ImportWorker(this, dlg.FileName);
			importWorker.Progress += new ImportWorker.ProgressEvent(OnTransferProgress);
			importWorker.Completed += new EventHandler(OnImportDone);
			importWorker.Failed += new ThreadExceptionEventHandler(OnImportFailed);
			importWorker.Start();
		}

		private void OnImportDone(object sender, EventArgs e)
		{
			foreach (RssService imported in importWorker.Categories)
				Subs.Services.Add(imported);
			importWorker = null;
			Status(null);
			UpdateForm();
		}

		private void OnImportFailed(object sender, ThreadExceptionEventArgs e)
		{
			importWorker = null;
			Status("Import failed: " + e.Exception.Message);
		}

		private void Export(ArrayList services, bool offerOcs)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Title = "Export Channels";
			dlg.Filter = offerOcs ? "OPML file (*.opml)|*.opml|OCS file (*.ocs)|*.ocs" : "OPML file (*.opml)|*.opml";
			if (dlg.ShowDialog(this) != DialogResult.OK)
				return;
			// FilterIndex counts from 1, so 2 is the OCS entry, which exists only when offerOcs is
			// set.
			string format = offerOcs && dlg.FilterIndex == 2 ? "OCS" : "OPML";
			exportWorker = new ExportWorker(this, services, dlg.FileName, format, Application.ProductName + " channels");
			exportWorker.Progress += new ExportWorker.ProgressEvent(OnTransferProgress);
			exportWorker.Completed += new EventHandler(OnExportDone);
			exportWorker.Failed += new ThreadExceptionEventHandler(OnExportFailed);
			exportWorker.Start();
		}

		private void OnExportDone(object sender, EventArgs e)
		{
			exportWorker = null;
			Status(null);
		}

		private void OnExportFailed(object sender, ThreadExceptionEventArgs e)
		{
			exportWorker = null;
			Status("Export failed: " + e.Exception.Message);
		}

		private void OnTransferProgress(RssService service)
		{
			Status("Reading " + service.Title + "...");
		}

		private void SendByEmail(RssItem item)
		{
			TextBox to = new TextBox(), subject = new TextBox();
			RichTextBox body = new RichTextBox();
			body.Height = 140;
			subject.Text = item.Title;
			string rtf = item.ToRtfString();
			// Text that starts with the RTF header loads as formatted text; anything else loads as
			// plain text.
			if (rtf.StartsWith("{\\rtf"))
				body.Rtf = rtf;
			else
				body.Text = rtf;
			// The article link is appended because the mail is sent with body.Text as its plain
			// body.
			body.AppendText("\n" + item.Link);
			FieldsDialog dlg = new FieldsDialog("Send Headline", new string[] { "To:", "Subject:", "Message:" }, new Control[] { to, subject, body });
			dlg.Check = delegate
			{
				string error;
				return dlg.Require(to, Email.IsValidEmailAddress(to.Text.Trim(), out error, true), error);
			};
			if (dlg.ShowDialog(this) != DialogResult.OK)
				return;
			try
			{
				string server = Prefs.Email.SmtpServer;
				// A trailing colon and port split the server setting: "smtp:587" gives host smtp
				// and port 587. With no colon, or a colon at index 0, the default port is used.
				int colon = server.LastIndexOf(':');
				SmtpClient smtp = colon > 0 ? new SmtpClient(server.Substring(0, colon), int.Parse(server.Substring(colon + 1))) : new SmtpClient(server);
				// The message is disposed after sending; any failure, including a port that does
				// not parse, lands in the catch and is shown to the user.
				using (MailMessage message = new MailMessage(Prefs.Email.SenderAddress, to.Text.Trim(), subject.Text, body.Text))
					smtp.Send(message);
				Status("Sent \"" + item.Title + "\" to " + to.Text.Trim());
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "The headline could not be sent:\n" + ex.Message, "Send Headline", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		#endregion
	}

	/// <summary>A plain dialog with a labelled control a row, and OK and Cancel.</summary>
	public class FieldsDialog : Form
	{
		public delegate bool Checker();
		/// <summary>
		/// Set by the caller after construction; when it is null, OK always accepts.
		/// </summary>
		public Checker Check;
		private ErrorProvider errorProvider = new ErrorProvider();

		public FieldsDialog(string caption, string[] labels, Control[] fields)
		{
			Text = caption;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			int y = 12;
			for (int i = 0; i < labels.Length; i++)
			{
				Label label = new Label();
				label.Text = labels[i];
				label.SetBounds(12, y + 3, 90, 20);
				// A field taller than 20 keeps its own height and pushes the next row down: a body
				// 140 high puts the next row at y + 148.
				fields[i].SetBounds(106, y, 300, Math.Max(fields[i].Height, 20));
				// Each field's name comes from its label without colons or spaces, so "Feed URL:"
				// becomes FeedURL.
				fields[i].Name = labels[i].TrimEnd(':').Replace(" ", "");
				Controls.Add(label);
				Controls.Add(fields[i]);
				y += fields[i].Height + 8;
			}
			Button ok = new Button(), cancel = new Button();
			ok.Text = "OK";
			ok.Name = "okButton";
			ok.SetBounds(250, y + 4, 75, 24);
			// OK has no DialogResult of its own; OnOk sets one only after Check passes, so a form
			// that fails the check stays open.
			ok.Click += new EventHandler(OnOk);
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(331, y + 4, 75, 24);
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
			// The client height leaves 40 pixels below the last row for the buttons.
			ClientSize = new Size(420, y + 40);
			errorProvider.ContainerControl = this;
		}

		public bool Require(Control field, bool valid, string message)
		{
			errorProvider.SetError(field, valid ? "" : message);
			return valid;
		}

		private void OnOk(object sender, EventArgs e)
		{
			if (Check == null || Check())
				DialogResult = DialogResult.OK;
		}
	}
}
