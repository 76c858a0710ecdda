/*
 * Hosts a NewsPage in a plain form with a status bar, two categories and three feeds served by a
 * local FeedServer. Each test drives the page through its public properties, its command tags and
 * controls found by name. The constructor assigns Prefs and Subs before ConfigureStatusBar and
 * Initialize, and shows the form so that window handles exist. RefreshAll starts a refresh of
 * every channel and pumps the message loop until Refreshed fires once. Dialogs the page opens are
 * answered by Dialogs.When, which has to be armed before the command, because a modal dialog
 * blocks Run until it closes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Obvenia.Windows.Forms;
using Rss.Model;
using Rss.View;
using Xunit;

namespace NewsDesk.Tests
{
	public class NewsPageTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a fresh instance for each test, so every test starts with unread feeds and a
		/// page that has not been refreshed.
		/// </summary>
		private readonly FeedServer server = new FeedServer();
		private readonly Form form = new Form();
		private readonly NewsPage page = new NewsPage();
		private readonly Rss.View.StatusBar statusBar = new Rss.View.StatusBar();
		private readonly Subscriptions subs = new Subscriptions();
		private readonly Preferences prefs = new Preferences();
		/// <summary>
		/// One and Two belong to News and Three belongs to More, so tree node 0 is News and its
		/// first child is One.
		/// </summary>
		private RssService news, more;
		private RssChannel one, two, three;

		public NewsPageTests()
		{
			ProgramFiles.Install();
			server.Pages["/one.xml"] = new FeedServer.Page { Body = Feed("One", "First story", "Second story") };
			server.Pages["/two.xml"] = new FeedServer.Page { Body = Feed("Two", "Third story") };
			server.Pages["/three.xml"] = new FeedServer.Page { Body = Feed("Three", "Fourth story") };
			news = new RssService("News");
			more = new RssService("More");
			one = new RssChannel("One", server.Url("/one.xml"), "http://one.example/", "");
			two = new RssChannel("Two", server.Url("/two.xml"), "", "");
			three = new RssChannel("Three", server.Url("/three.xml"), "", "");
			news.Channels.Add(one);
			news.Channels.Add(two);
			more.Channels.Add(three);
			subs.Services.Add(news);
			subs.Services.Add(more);

			page.Dock = DockStyle.Fill;
			form.Size = new System.Drawing.Size(800, 500);
			form.Controls.Add(page);
			form.Controls.Add(statusBar);
			page.Prefs = prefs;
			page.Subs = subs;
			page.ConfigureStatusBar(statusBar);
			page.Initialize();
			// Showing the form creates the window handles that list selection and message pumping
			// rely on.
			form.Show();
		}

		public void Dispose()
		{
			form.Dispose();
			server.Dispose();
		}

		/// <summary>
		/// Builds an RSS 2.0 body. Each item's link swaps spaces for hyphens, so "First story" gets
		/// a link ending in First-story, and its description reads "about First story".
		/// </summary>
		private static string Feed(string title, params string[] items)
		{
			string body = "<rss version='2.0'><channel><title>" + title + "</title>";
			foreach (string item in items)
				body += "<item><title>" + item + "</title><link>http://x.example/" + item.Replace(' ', '-') + "</link><description>about " + item + "</description></item>";
			return body + "</channel></rss>";
		}

		/// <summary>
		/// The counters are local, so the handlers added here report only to this call.
		/// </summary>
		private void RefreshAll()
		{
			int started = 0, refreshed = 0;
			page.RefreshStarted += delegate { started++; };
			page.Refreshed += delegate { refreshed++; };
			// The null and true arguments are expected to refresh every channel, since all four
			// stories are counted afterwards.
			page.UpdateHeadlines(null, true);
			// RefreshInProgress is already true when the call returns, so the refresh completes on
			// later messages rather than inside the call.
			Assert.True(page.RefreshInProgress);
			Ui.PumpUntil(() => refreshed == 1);
			Assert.Equal(1, started);
			Assert.False(page.IsBusy);
		}

		private TreeView Tree { get { return Ui.Find<TreeView>(page, "treeView"); } }
		private ListView List { get { return Ui.Find<ListView>(page, "headlineList"); } }

		/// <summary>
		/// Dispatches a command by its tag string, as a menu or toolbar would; the other two
		/// Command arguments are null.
		/// </summary>
		private static void Run(NewsPage page, string tag) { page.OnCommand(new Command(tag, null, null)); }

		[Fact]
		public void RefreshFillsCountsAndHeadlines()
		{
			RefreshAll();
			// Node text carries the unread count plus trailing spaces. UnreadCount is 4: two
			// stories in One, one in Two and one in Three.
			Assert.Equal("One (2)    ", Tree.Nodes[0].Nodes[0].Text);
			Assert.Equal(4, page.UnreadCount);
			page.SelectedChannel = one;
			// Each headline row carries its RssItem in Tag, in feed order.
			Assert.Equal(new[] { "First story", "Second story" }, new[] { List.Items[0].Tag, List.Items[1].Tag }.Select(i => ((RssItem)i).Title));
		}

		[Fact]
		public void SelectingHeadlineMarksItRead()
		{
			RefreshAll();
			page.SelectedChannel = one;
			// Selecting the row marks the item read, so 4 unread become 3 and One's node drops
			// from (2) to (1).
			List.Items[1].Selected = true;
			Assert.Same(one.Items[1], page.SelectedHeadline);
			Assert.False(((RssItem)one.Items[1]).Unread);
			Assert.Equal(3, page.UnreadCount);
			Assert.Equal("One (1)    ", Tree.Nodes[0].Nodes[0].Text);
		}

		[Fact]
		public void SearchAndHideReadNarrowTheList()
		{
			RefreshAll();
			page.SelectedChannel = one;
			SearchCriteria criteria = new SearchCriteria();
			criteria.Keywords = "second";
			statusBar.SearchPanel.Criteria = criteria;
			// The search panel's Headlines menu item is a private field, so it is read by
			// reflection and clicked to search headline titles.
			MenuItem headlines = (MenuItem)typeof(StatusBarSearchPanel).GetField("miHeadline", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(statusBar.SearchPanel);
			headlines.PerformClick();                 // search in headlines
			// Matching ignores case, so "second" finds Second story and nothing else.
			Assert.Equal("Second story", ((RssItem)Assert.Single(List.Items.Cast<ListViewItem>()).Tag).Title);

			// Waits for the search panel to show before the criteria are changed again.
			Ui.PumpUntil(() => statusBar.SearchPanel.Visible);
			criteria.Keywords = "";
			statusBar.SearchPanel.Criteria = criteria;
			Assert.Single(Dialogs.All<PictureBox>(statusBar), p => p.Visible);   // the search icon, no cancel icon
			headlines.PerformClick();
			// Searching with empty keywords removes the filter and brings back both of One's rows.
			Assert.Equal(2, List.Items.Count);
			((RssItem)one.Items[0]).Unread = false;
			// First story was marked read just above, so hiding read items leaves only Second
			// story.
			Run(page, "CmdViewHideRead");
			Assert.Equal(GeneralPrefs.ViewStates.HideRead, prefs.General.ViewState);
			Assert.Equal("Second story", ((RssItem)Assert.Single(List.Items.Cast<ListViewItem>()).Tag).Title);
		}

		[Fact]
		public void NextUnreadWrapsAcrossChannels()
		{
			RefreshAll();
			// One is marked read and Three's only story becomes read when selected. The search
			// therefore passes Three, wraps to News, skips One and stops at Two's Third story.
			one.MarkRead();
			page.SelectedChannel = three;
			List.Items[0].Selected = true;            // Fourth story, now read
			page.SelectNextUnread();
			Assert.Same(two, page.SelectedChannel);
			Assert.Equal("Third story", page.SelectedHeadline.Title);
		}

		[Fact]
		public void MarkReadAndUnread()
		{
			RefreshAll();
			page.SelectedChannel = one;
			List.Items[0].Selected = true;            // read by selecting it
			Assert.Equal(3, page.UnreadCount);
			// Acts on the selected headline, so the count goes back from 3 to 4.
			Run(page, "CmdHeadlineMarkUnread");
			Assert.Equal(4, page.UnreadCount);
			Assert.True(page.SelectedHeadline.Unread);
			page.SelectedService = news;
			// Marking News read clears One's 2 and Two's 1, leaving only Three's story: 4 - 3 = 1.
			// One's node loses its count suffix entirely.
			Run(page, "CmdCategoryMarkRead");
			Assert.Equal(1, page.UnreadCount);
			Assert.Equal("One", Tree.Nodes[0].Nodes[0].Text);
			Run(page, "CmdCategoryMarkUnread");
			Assert.Equal(4, page.UnreadCount);
		}

		[Fact]
		public void DeleteChannelAfterConfirmation()
		{
			// No refresh is needed here; deletion works on the subscription model and the tree
			// alone.
			page.SelectedChannel = two;
			// Armed before the command, because the confirmation is modal and Run does not return
			// until it closes.
			Dialogs.When(d => Dialogs.Click(d, "Yes"));
			Run(page, "CmdDelete");
			Assert.Equal(new[] { one }, news.Channels.Cast<RssChannel>());
			Assert.Single(Tree.Nodes[0].Nodes);
		}

		[Fact]
		public void ChannelActionsHandAddressesToTheBrowser()
		{
			// the desktop browser is the stand-in on PATH, as in a user's run
			string log = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log");
			// The test expects one line in this log for each address handed to the browser.
			Environment.SetEnvironmentVariable("NEWSDESK_BROWSER_LOG", log);
			// Prepending the folder puts its browser first on PATH. The relative path climbs from
			// the test output folder to the stubs/browser folder.
			Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/browser"))
				+ Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
			// With the internal browser off, the page hands addresses to the external program.
			prefs.General.UseInternalWebBrowser = false;
			page.SelectedChannel = one;
			Run(page, "CmdChannelBrowse");
			// The log is written outside this call, so the test waits for it before issuing the
			// next command.
			Ui.PumpUntil(() => File.Exists(log));
			Run(page, "CmdChannelValidate");
			Ui.PumpUntil(() => File.ReadAllLines(log).Length == 2);
			// Validate passes the channel's RSS link, escaped with EscapeDataString, as the url
			// query parameter of the validation page.
			Assert.Equal(new[] { "http://one.example/", "http://feedvalidator.org/check.cgi?url=" + Uri.EscapeDataString(one.RssLink) }, File.ReadAllLines(log));
		}

		[Fact]
		public void ImportAddsCategoriesAsTheyCome()
		{
			string opml = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".opml");
			// The OPML brings a second News category holding Fresh, and an empty Other. The
			// expected titles show that imported categories are appended after the existing ones,
			// not merged with the existing News.
			File.WriteAllText(opml, "<opml><body><outline text='News'><outline text='Fresh' xmlUrl='http://fresh.example/rss'/></outline>"
				+ "<outline text='Other'/></body></opml>");
			Dialogs.When(d =>
			{
				// The open-file dialog's file name box is the DropDown-style combo; Find returns
				// the first one.
				ComboBox name = Dialogs.All<ComboBox>(d).Find(c => c.DropDownStyle == ComboBoxStyle.DropDown);
				name.Text = opml;
				return Dialogs.Click(d, "Open");
			});
			Run(page, "CmdImport");
			// Import finishes outside the command call, so the test pumps until the page is no
			// longer busy.
			Ui.PumpUntil(() => !page.IsBusy);
			Assert.Equal(new[] { "News", "More", "News", "Other" }, subs.Services.Cast<RssService>().Select(c => c.Title));
			Assert.Equal("Fresh", ((RssService)subs.Services[2]).Channels[0].Title);
			// Four top-level nodes: the two original categories plus the two imported ones.
			Assert.Equal(4, Tree.Nodes.Count);
		}

		[Fact]
		public void HeadlineSentByEmailReachesSmtpServer()
		{
			RefreshAll();
			using (SmtpSink smtp = new SmtpSink())
			{
				// The server setting takes host:port, which points the page at the sink's free
				// port.
				prefs.Email.SmtpServer = "127.0.0.1:" + smtp.Port;
				prefs.Email.SenderAddress = "reader@news.example";
				page.SelectedChannel = one;
				List.Items[0].Selected = true;
				Dialogs.When(d =>
				{
					Ui.Find<TextBox>(d, "To").Text = "friend@mail.example";
					return Dialogs.Click(d, "OK");
				});
				Run(page, "CmdHeadlineSend");
				// The test relies on the send having finished by the time Run returns, so the sink
				// already holds the whole conversation.
				string[] lines = smtp.Lines.ToArray();
				Assert.Contains("MAIL FROM:<reader@news.example>", lines);
				Assert.Contains("RCPT TO:<friend@mail.example>", lines);
				Assert.Contains("Subject: First story", lines);
				// The description travels inside the message body, so only a line containing it is
				// checked.
				Assert.Contains(lines, l => l.Contains("about First story"));
				Assert.Contains("http://x.example/First-story", lines);
			}
		}

		[Fact]
		public void InvalidRecipientSendsNothing()
		{
			RefreshAll();
			using (SmtpSink smtp = new SmtpSink())
			{
				prefs.Email.SmtpServer = "127.0.0.1:" + smtp.Port;
				page.SelectedChannel = one;
				List.Items[0].Selected = true;
				// Counts how many times the dialog callback runs.
				int tries = 0;
				Dialogs.When(d =>
				{
					Ui.Find<TextBox>(d, "To").Text = "not-an-address";
					Dialogs.Click(d, "OK");
					// The first time, the callback returns false after clicking OK, so the timer
					// fires again. On the second tick the dialog is still showing because the
					// address was refused, so it cancels. tries ends at 2.
					if (++tries < 2 || !d.Visible)
						return false;
					return Dialogs.Click(d, "Cancel");
				});
				Run(page, "CmdHeadlineSend");
				Assert.Equal(2, tries);
				// Gives any stray send time to reach the sink before the test checks that it heard
				// nothing.
				System.Threading.Thread.Sleep(200);
				Assert.Empty(smtp.Lines);
			}
		}
	}
}
