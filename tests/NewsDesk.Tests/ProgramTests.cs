/*
 * Runs the program's main window in this process through Desk, a subclass that points the settings
 * folder at a new temporary folder for each test. Each test writes settings files there before the
 * window starts and reads them back after Close. The window loads preferences, subscriptions and
 * window settings when it starts and saves them when it closes. Tests cover the welcome dialog,
 * bad files, settings migration, the port 8888 subscription listener, the status bar and news
 * menus, and the update check. Modal dialogs are answered by Dialogs.When callbacks armed before
 * Show or the menu click that opens them.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Rss.Model;
using Rss.View;
using Xunit;

namespace NewsDesk.Tests
{
	/// <summary>
	/// The program's main window, run in this process. The test runner is not the program, so
	/// its user settings folder is pointed at a temporary folder.
	/// </summary>
	public class ProgramTests
	{
		/// <summary>
		/// A new GUID-named folder for each test instance, so tests never share settings.
		/// </summary>
		private readonly string home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		private readonly string settings;

		/// <summary>
		/// Overrides only the settings path; everything else is the real main window.
		/// </summary>
		private class Desk : global::NewsDesk.NewsDesk
		{
			private readonly string folder;
			public Desk(string folder) { this.folder = folder; }
			protected override string UserSettingsPath { get { return folder; } }
		}

		public ProgramTests()
		{
			ProgramFiles.Install();
			// The copy with a trailing separator is what Desk returns as the settings path;
			// migration below is given home without it.
			settings = home + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(settings);
		}

		/// <summary>
		/// Writes a preferences file that has the welcome dialog turned off. The caller's change
		/// runs after that, so a caller could turn it back on.
		/// </summary>
		private void SavePreferences(Action<Preferences> change)
		{
			Preferences prefs = new Preferences();
			prefs.ShowWelcomeAtStartup = false;
			change(prefs);
			Preferences.ToFile(Path.Combine(settings, "Preferences.xml"), prefs);
		}

		/// <summary>
		/// Looks the field up on NewsDesk itself rather than the Desk subclass, because GetField on
		/// a derived type does not return a base class's private fields.
		/// </summary>
		private static T Field<T>(Form form, string name)
		{
			return (T)typeof(global::NewsDesk.NewsDesk).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		[Fact]
		public void StartsOnSavedSubscriptionsAndSavesOnClose()
		{
			Subscriptions subs = new Subscriptions();
			subs.Services.Add(new RssService("Saved Category"));
			// No preferences file is written, so defaults apply and the welcome dialog appears.
			Subscriptions.ToFile(Path.Combine(settings, "Subscriptions.xml"), subs);
			bool welcomed = false;
			// welcomed becomes true only if the first modal form is the welcome dialog and its
			// start button was clicked. Any other dialog makes the callback return false, so the
			// timer keeps running.
			Dialogs.When(d => welcomed = d is WelcomeDialog && Dialogs.Click(d, "Start Using NewsDesk"));
			using (Form main = new Desk(settings))
			{
				main.Show();
				Assert.True(welcomed);
				Assert.Equal("Saved Category", Ui.Find<TreeView>(main, "treeView").Nodes[0].Text);
				main.Close();
			}
			// After Close, the subscriptions round-trip, and the preferences and window settings
			// files exist although neither was written before.
			Assert.Equal("Saved Category", ((RssService)Subscriptions.FromFile(Path.Combine(settings, "Subscriptions.xml")).Services[0]).Title);
			Assert.True(File.Exists(Path.Combine(settings, "Preferences.xml")));
			Assert.True(File.Exists(Path.Combine(settings, "NewsDesk.xml")));
		}

		[Fact]
		public void WindowSavedOffTheScreenOpensOnIt()
		{
			SavePreferences(p => { });
			WindowSettings window = new WindowSettings();
			window.WindowBounds = new System.Drawing.Rectangle(-3000, -2000, 600, 400);      // a monitor since removed
			WindowSettings.ToFile(Path.Combine(settings, "NewsDesk.xml"), window);
			using (Form main = new Desk(settings))
			{
				main.Show();
				// SystemInformation.WorkingArea is the primary display's working area, so the
				// saved bounds must have been moved onto it.
				Assert.True(SystemInformation.WorkingArea.Contains(main.DesktopBounds));
				main.Close();
			}
		}

		[Fact]
		public void BrokenSettingsFilesStartWithDefaults()
		{
			// All four settings files hold truncated XML, yet the window has to start.
			foreach (string name in new[] { "Preferences.xml", "Subscriptions.xml", "NewsIsFree.xml", "NewsDesk.xml" })
				File.WriteAllText(Path.Combine(settings, name), "<broken");
			// Broken preferences act like missing ones, so the welcome dialog appears and is
			// dismissed.
			Dialogs.When(d => Dialogs.Click(d, "Start Using NewsDesk"));
			using (Form main = new Desk(settings))
			{
				main.Show();
				Assert.NotEmpty(Ui.Find<TreeView>(main, "treeView").Nodes);      // the default channels
				main.Close();
			}
		}

		[Fact]
		public void MigrateSettingsTakesNewestOlderVersionAndKeepsCurrent()
		{
			// Two older version folders. Each file's content is just its folder's version string,
			// so the copied text shows which folder was used.
			foreach (string version in new[] { "1.0.0", "1.5.0" })
			{
				Directory.CreateDirectory(Path.Combine(home, version));
				File.WriteAllText(Path.Combine(home, version, "Subscriptions.xml"), version);
				File.WriteAllText(Path.Combine(home, version, "Preferences.xml"), version);
			}
			// The current folder already has Preferences.xml but no Subscriptions.xml.
			File.WriteAllText(Path.Combine(home, "Preferences.xml"), "current");
			// Migration fills in only what is missing. Subscriptions comes from 1.5.0, the newer
			// folder; the existing Preferences stays; and NewsIsFree.xml exists in neither folder,
			// so nothing creates it.
			global::NewsDesk.SettingsUpdater.MigrateSettings(home);
			Assert.Equal("1.5.0", File.ReadAllText(Path.Combine(home, "Subscriptions.xml")));
			Assert.Equal("current", File.ReadAllText(Path.Combine(home, "Preferences.xml")));
			Assert.False(File.Exists(Path.Combine(home, "NewsIsFree.xml")));
		}

		[Fact]
		public void WebSubscriptionOnPort8888AddsChannel()
		{
			SavePreferences(p => { p.WebSubscribe.AcceptWebSubscriptions = true; p.WebSubscribe.EmulateAmphetaDesk = true; });
			using (FeedServer feeds = new FeedServer())
			using (Form main = new Desk(settings))
			{
				feeds.Pages["/web.xml"] = new FeedServer.Page { Body = "<rss version='2.0'><channel><title>From the web</title><item><title>Hello</title></item></channel></rss>" };
				main.Show();
				string answer = null;
				// The listener on 8888 may not be ready when Show returns. Each attempt that fails
				// with SocketException leaves answer null and is retried after pumping, for up to
				// 30 seconds.
				Ui.PumpUntil(() =>
				{
					try
					{
						using (TcpClient client = new TcpClient("127.0.0.1", 8888))
						{
							// A bare HTTP/1.0 request whose url query parameter is the feed
							// address, unescaped.
							byte[] request = System.Text.Encoding.ASCII.GetBytes("GET /?url=" + feeds.Url("/web.xml") + " HTTP/1.0\r\n\r\n");
							client.GetStream().Write(request, 0, request.Length);
							// ReadToEnd returns when the server closes the connection. Any answer,
							// even an empty one, is non-null and ends the wait.
							answer = new StreamReader(client.GetStream()).ReadToEnd();
						}
					}
					catch (SocketException) { }
					return answer != null;
				}, 30);
				bool asked = false;
				// Returning false for any other modal form leaves the timer waiting for the
				// subscribe dialog.
				Dialogs.When(d =>
				{
					if (!(d is WebSubscribeDialog))
						return false;
					Ui.Find<ComboBox>(d, "Category").Text = "From Web";
					return asked = Dialogs.Click(d, "OK");
				});
				TreeView tree = Ui.Find<TreeView>(main, "treeView");
				// Category node text can carry a count suffix, so names are matched with
				// StartsWith.
				Ui.PumpUntil(() => tree.Nodes.Cast<TreeNode>().Any(n => n.Text.StartsWith("From Web")));
				Assert.True(asked);
				TreeNode category = tree.Nodes.Cast<TreeNode>().First(n => n.Text.StartsWith("From Web"));
				// The channel's title comes from the fetched feed, not from anything in the
				// request.
				Assert.Equal("From the web", ((RssChannel)category.Nodes[0].Tag).Title);
				main.Close();
			}
		}

		[Fact]
		public void StatusBarTurnedOffIsSavedAndHiddenOnNextStart()
		{
			SavePreferences(p => { });
			using (Form main = new Desk(settings))
			{
				main.Show();
				// The menu item is private, so it is read through Field and clicked directly.
				Field<MenuItem>(main, "menuToggleStatus").PerformClick();
				Assert.False(Ui.Find<Rss.View.StatusBar>(main, "statusBar").Visible);
				main.Close();
			}
			// Closing saved the hidden state, and the second start reads it back.
			Assert.False(Preferences.FromFile(Path.Combine(settings, "Preferences.xml")).IsStatusVisible);
			using (Form main = new Desk(settings))
			{
				main.Show();
				Assert.False(Ui.Find<Rss.View.StatusBar>(main, "statusBar").Visible);
				main.Close();
			}
		}

		[Fact]
		public void NewsMenuListsFilteredUnreadHeadlinesAndMarksAllRead()
		{
			// The menu filters on all ages and the keyword cup, and labels show no headline age.
			SavePreferences(p => { p.NewsMenu.FilterAgeGroup = RssEntity.AgeGroup.All; p.NewsMenu.FilterKeywords = "cup"; p.NewsMenu.ShowHeadlineAge = false; });
			RssChannel scores = new RssChannel("Scores", "http://127.0.0.1:9/none.xml", "", "");
			scores.Items.Add(new RssItem("Cup final", "http://s.example/1", ""));
			scores.Items.Add(new RssItem("League table", "http://s.example/2", ""));
			RssItem seen = new RssItem("Cup draw", "http://s.example/3", "");
			seen.Unread = false;
			scores.Items.Add(seen);
			Subscriptions subs = new Subscriptions();
			subs.Services.Add(new RssService("Sport"));
			((RssService)subs.Services[0]).Channels.Add(scores);
			Subscriptions.ToFile(Path.Combine(settings, "Subscriptions.xml"), subs);
			using (Form main = new Desk(settings))
			{
				main.Show();
				ContextMenu newsMenu = Field<ContextMenu>(main, "newsMenu");
				// ContextMenu.OnPopup is protected, so it is invoked by reflection to build the
				// menu as if it had been opened.
				MethodInfo popup = typeof(ContextMenu).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance);
				popup.Invoke(newsMenu, new object[] { EventArgs.Empty });
				MenuItem channel = newsMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Scores");
				// Of the three items, only Cup final is both unread and matches cup: League table
				// fails the keyword and Cup draw is already read. The submenu adds a separator and
				// its own Mark all read item.
				Assert.Equal(new[] { "Cup final", "-", "Mark all read" }, channel.MenuItems.Cast<MenuItem>().Select(m => m.Text));

				// The top-level Mark all read marks everything read, so the rebuilt menu drops the
				// channel and UnreadCount falls to 0.
				newsMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Mark all read").PerformClick();
				popup.Invoke(newsMenu, new object[] { EventArgs.Empty });
				Assert.DoesNotContain(newsMenu.MenuItems.Cast<MenuItem>(), m => m.Text == "Scores");
				Assert.Equal(0, Field<NewsPage>(main, "newsPage").UnreadCount);
				main.Close();
			}
		}

		[Fact]
		public void CheckForUpdatesShowsTipOrInstallsUpdate()
		{
			SavePreferences(p => { });
			// Port 18472 is fixed, so the update check is expected to fetch its manifest there.
			using (FeedServer updates = new FeedServer(18472))
			using (Form main = new Desk(settings))
			{
				main.Show();
				MenuItem check = Field<MenuItem>(main, "menuHelpCheckUpdates");
				string seen = null, tip = null;
				// For the update-found dialog, the callback clicks Install and returns false, so
				// the same timer also handles the dialog that follows. The progress form is waited
				// out. Any other dialog is recorded with its tip text and closed, which stops the
				// timer.
				Func<Form, bool> answer = d =>
				{
					if (d is global::NewsDesk.UpdateDetectedDialog)
						return !Dialogs.Click(d, "Install");
					if (d is global::NewsDesk.UpdateProgressForm)
						return false;
					seen = d.GetType().Name;
					tip = d is TipDialog ? ((TipDialog)d).TipText : null;
					d.Close();                                  // Later: no restart
					return true;
				};
				Version running = new Version(Application.ProductVersion);
				// The manifest names the running version, so there is nothing to install and a tip
				// says so.
				updates.Pages["/manifest.txt"] = new FeedServer.Page { Body = "version=" + running + "\n" };
				Dialogs.When(answer);
				check.PerformClick();
				Assert.Equal("You have the latest version of NewsDesk. There is no update to install.", tip);

				// One major version higher counts as newer, and the file line points at a page the
				// server serves.
				updates.Pages["/manifest.txt"].Body = "version=" + new Version(running.Major + 1, 0) + "\nfile=" + updates.Url("/ReleaseNotes.txt") + "\n";
				updates.Pages["/ReleaseNotes.txt"] = new FeedServer.Page { Body = "what is new" };
				// Each check needs a new When, because the previous timer stopped when the
				// callback returned true.
				Dialogs.When(answer);
				check.PerformClick();
				Assert.Equal("UpdateCompletedDialog", seen);

				// With the file gone, the download gets a 404 and the tip reports the failure.
				updates.Pages.Remove("/ReleaseNotes.txt");
				Dialogs.When(answer);
				check.PerformClick();
				Assert.StartsWith("NewsDesk could not download or install the update.", tip);
				main.Close();
			}
		}
	}
}
