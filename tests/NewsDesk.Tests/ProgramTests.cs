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
		private readonly string home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		private readonly string settings;

		private class Desk : global::NewsDesk.NewsDesk
		{
			private readonly string folder;
			public Desk(string folder) { this.folder = folder; }
			protected override string UserSettingsPath { get { return folder; } }
		}

		public ProgramTests()
		{
			ProgramFiles.Install();
			settings = home + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(settings);
		}

		private void SavePreferences(Action<Preferences> change)
		{
			Preferences prefs = new Preferences();
			prefs.ShowWelcomeAtStartup = false;
			change(prefs);
			Preferences.ToFile(Path.Combine(settings, "Preferences.xml"), prefs);
		}

		private static T Field<T>(Form form, string name)
		{
			return (T)typeof(global::NewsDesk.NewsDesk).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		[Fact]
		public void StartsOnSavedSubscriptionsAndSavesOnClose()
		{
			Subscriptions subs = new Subscriptions();
			subs.Services.Add(new RssService("Saved Category"));
			Subscriptions.ToFile(Path.Combine(settings, "Subscriptions.xml"), subs);
			bool welcomed = false;
			Dialogs.When(d => welcomed = d is WelcomeDialog && Dialogs.Click(d, "Start Using NewsDesk"));
			using (Form main = new Desk(settings))
			{
				main.Show();
				Assert.True(welcomed);
				Assert.Equal("Saved Category", Ui.Find<TreeView>(main, "treeView").Nodes[0].Text);
				main.Close();
			}
			Assert.Equal("Saved Category", ((RssService)Subscriptions.FromFile(Path.Combine(settings, "Subscriptions.xml")).Services[0]).Title);
			Assert.True(File.Exists(Path.Combine(settings, "Preferences.xml")));
			Assert.True(File.Exists(Path.Combine(settings, "NewsDesk.xml")));
		}

		[Fact]
		public void MigrateSettingsTakesNewestOlderVersionAndKeepsCurrent()
		{
			foreach (string version in new[] { "1.0.0", "1.5.0" })
			{
				Directory.CreateDirectory(Path.Combine(home, version));
				File.WriteAllText(Path.Combine(home, version, "Subscriptions.xml"), version);
				File.WriteAllText(Path.Combine(home, version, "Preferences.xml"), version);
			}
			File.WriteAllText(Path.Combine(home, "Preferences.xml"), "current");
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
				Ui.PumpUntil(() =>
				{
					try
					{
						using (TcpClient client = new TcpClient("127.0.0.1", 8888))
						{
							byte[] request = System.Text.Encoding.ASCII.GetBytes("GET /?url=" + feeds.Url("/web.xml") + " HTTP/1.0\r\n\r\n");
							client.GetStream().Write(request, 0, request.Length);
							answer = new StreamReader(client.GetStream()).ReadToEnd();
						}
					}
					catch (SocketException) { }
					return answer != null;
				}, 30);
				bool asked = false;
				Dialogs.When(d =>
				{
					if (!(d is WebSubscribeDialog))
						return false;
					Ui.Find<ComboBox>(d, "Category").Text = "From Web";
					return asked = Dialogs.Click(d, "OK");
				});
				TreeView tree = Ui.Find<TreeView>(main, "treeView");
				Ui.PumpUntil(() => tree.Nodes.Cast<TreeNode>().Any(n => n.Text.StartsWith("From Web")));
				Assert.True(asked);
				TreeNode category = tree.Nodes.Cast<TreeNode>().First(n => n.Text.StartsWith("From Web"));
				Assert.Equal("From the web", ((RssChannel)category.Nodes[0].Tag).Title);
				main.Close();
			}
		}

		[Fact]
		public void CheckForUpdatesTellsNewerFromSameVersion()
		{
			SavePreferences(p => { });
			using (FeedServer updates = new FeedServer(18472))
			using (Form main = new Desk(settings))
			{
				main.Show();
				MenuItem check = Field<MenuItem>(main, "menuHelpCheckUpdates");
				Version running = new Version(Application.ProductVersion);
				updates.Pages["/manifest.txt"] = new FeedServer.Page { Body = "version=" + running + "\nreleasenotes=http://notes.example/\n" };
				Form seen = null;
				Dialogs.When(d => { seen = d; d.Close(); return true; });
				check.PerformClick();
				Assert.IsType<TipDialog>(seen);

				updates.Pages["/manifest.txt"].Body = "version=" + new Version(running.Major + 1, 0) + "\nreleasenotes=http://notes.example/\n";
				Dialogs.When(d => { seen = d; return Dialogs.Click(d, "Later"); });
				check.PerformClick();
				Assert.Equal("UpdateDetectedDialog", seen.GetType().Name);
				main.Close();
			}
		}
	}
}
