/*
 * Tests the channel directory client against a local server on fixed port 18471 that reads its
 * accounts and channels from a data file. Each test sets the shared static account, and Dispose
 * resets it. The assembly attribute turns off parallel runs across test classes, so this static,
 * the fixed ports and the global UI state are not used by two tests at once. Account creation goes
 * through the real dialog, and headline fetching goes through NewsParser, which falls back to the
 * channel's RSS link when the account's trial has ended.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Rss.Controller;
using Rss.Model;
using Rss.View;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NewsDesk.Tests
{
	public class NewsIsFreeTests : IDisposable
	{
		private readonly NewsIsFreeServer.Server nif;

		public NewsIsFreeTests()
		{
			// Copies the program's data files beside the runner's executable before any test code
			// reads them.
			ProgramFiles.Install();
			nif = new NewsIsFreeServer.Server(18471, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "newsisfree-data.xml"));
		}

		public void Dispose()
		{
			nif.Stop();
			// A fresh default account is put back so one test's login does not carry into the
			// next.
			NewsIsFree.Account = new NewsIsFreeAccount();
		}

		/// <summary>
		/// Builds an active account that also asks for descriptions; the ids and passwords used
		/// with it are checked by the server against its data file.
		/// </summary>
		private static NewsIsFreeAccount Account(string id, string password)
		{
			NewsIsFreeAccount account = new NewsIsFreeAccount();
			account.Id = id;
			account.Password = password;
			account.Active = true;
			account.GetDescriptions = true;
			return account;
		}

		/// <summary>Fills in and confirms the program's account dialog; gives its result and its message.</summary>
		private static DialogResult CreateAccount(string id, out string message)
		{
			using (NifCreateAccountDialog dlg = new NifCreateAccountDialog())
			{
				dlg.Show();
				Ui.Find<TextBox>(dlg, "Userid").Text = id;
				Ui.Find<TextBox>(dlg, "Email").Text = "reader@mail.example";
				Ui.Find<Button>(dlg, "okButton").PerformClick();
				// The message label is read before the using block disposes the dialog, because
				// the refusal reason is only shown there.
				message = Ui.Find<Label>(dlg, "Message").Text;
				return dlg.DialogResult;
			}
		}

		[Fact]
		public void CreateAccountActivatesItAndDuplicateOrBadIdDoesNot()
		{
			string message;
			// Success returns OK and also makes the new account the active static account.
			Assert.Equal(DialogResult.OK, CreateAccount("fresh", out message));
			Assert.True(NewsIsFree.Account.Active);
			Assert.Equal("fresh", NewsIsFree.Account.Id);

			// The account is reset so that the inactive state after the two refusals below cannot
			// come from the earlier success.
			NewsIsFree.Account = new NewsIsFreeAccount();
			Assert.Equal(DialogResult.None, CreateAccount("fresh", out message));
			Assert.Contains("taken", message);
			// An id containing a space is refused with a different message from an id that is
			// already taken.
			Assert.Equal(DialogResult.None, CreateAccount("two words", out message));
			Assert.Contains("does not accept this user id", message);
			Assert.False(NewsIsFree.Account.Active);
		}

		[Fact]
		public void DirectorySearchFillsCategoryChannels()
		{
			NewsIsFree.Account = Account("demo", "demo123");
			NewsIsFreeDirectory directory = new NewsIsFreeDirectory();
			// The casts show the lists hold language and category objects; index 1 and index 0 are
			// taken to be the entries named in the trailing comments.
			directory.SearchLanguage = (ChannelDirectory.Language)directory.Languages[1];     // English
			directory.SearchCategory = (ChannelDirectory.Category)directory.Categories[0];    // All
			directory.SearchKeywords = "tech";
			Assert.Equal(ChannelDirectory.SearchResult.Success, directory.Search());
			RssChannel channel = (RssChannel)Assert.Single(directory.GetMatchingChannels());
			Assert.Equal("Tech & Gadgets", channel.Title);
			Assert.Equal(101, channel.NewsIsFreeId);

			// A wrong password gives InvalidPassword, and the earlier single match is cleared
			// instead of lingering.
			NewsIsFree.Account = Account("demo", "wrong");
			directory.SearchKeywords = "soccer";
			Assert.Equal(ChannelDirectory.SearchResult.InvalidPassword, directory.Search());
			Assert.Empty(directory.GetMatchingChannels());
		}

		[Fact]
		public void NewsIsFreeChannelHeadlinesAreFetchedAndDecoded()
		{
			string message;
			Assert.Equal(DialogResult.OK, CreateAccount("reader", out message));     // its trial starts today
			// Caps the fetch at two headlines, so Items.Count is 2 even if the channel has more.
			NewsIsFree.Account.MaxHeadlines = 2;
			RssChannel channel = new RssChannel("Tech");
			channel.NewsIsFreeId = 101;
			new NewsParser().ParseChannel(channel);

			Assert.Equal("", channel.LastError);
			Assert.Equal("Tech & Gadgets", channel.Title);
			Assert.Equal(2, channel.Items.Count);
			// The escaped characters check that encoded text in the reply is decoded, while the
			// description keeps its bold markup as plain text.
			Assert.Equal("Caf\u00e9 chips arrive", channel.Items[0].Title);
			Assert.Equal("New <b>chips</b> for caf\u00e9s", channel.Items[0].Description);
			// The server's UTC time is converted to local time before it is stored as the item's
			// modification time.
			Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc).ToLocalTime(), channel.Items[0].HttpLastModified);
		}

		[Fact]
		public void ExpiredTrialFallsBackToRssLink()
		{
			using (FeedServer feeds = new FeedServer())
			{
				// The fallback feed; its single item's title is what proves the RSS link was used.
				feeds.Pages["/rss.xml"] = new FeedServer.Page { Body = "<rss version='2.0'><channel><title>Plain</title><item><title>From RSS</title></item></channel></rss>" };
				// This account's trial has ended in the data file, so parsing deactivates the
				// account and reads the RSS link instead.
				NewsIsFree.Account = Account("expired", "expired1");
				RssChannel channel = new RssChannel("Tech", feeds.Url("/rss.xml"), "", "");
				channel.NewsIsFreeId = 101;
				new NewsParser().ParseChannel(channel);

				Assert.False(NewsIsFree.Account.Active);
				Assert.Equal("From RSS", channel.Items[0].Title);
			}
		}
	}
}
