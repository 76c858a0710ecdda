using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Rss.Controller;
using Rss.Model;
using Xunit;

namespace NewsDesk.Tests
{
	public class ControllerTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance of this class for each test, so every test starts with its
		/// own FeedServer and an empty set of pages, and Dispose releases that server when the test
		/// ends.
		/// </summary>
		private readonly FeedServer server = new FeedServer();

		public ControllerTests() { ProgramFiles.Install(); }
		public void Dispose() { server.Dispose(); }

		/// <summary>
		/// Besides the channel fields, this feed carries an escaped tag in the description, an
		/// entity in a title, a ttl of 15, and a second item with only a non-permalink guid and a
		/// comments link, which the test expects to give an empty Link.
		/// </summary>
		const string Rss20 = @"<?xml version='1.0'?><rss version='2.0'><channel><title>Two</title><link>http://two.example/</link>
<description>d &lt;script&gt;</description><ttl>15</ttl>
<item><title>First &amp; best</title><link>http://two.example/1</link><description>one</description><pubDate>Tue, 01 Dec 2026 10:00:00 GMT</pubDate></item>
<item><title>Second</title><guid isPermaLink='false'>tag:2</guid><comments>http://two.example/c2</comments></item>
</channel></rss>";
		const string Rss091 = @"<?xml version='1.0'?><rss version='0.91'><channel><title>Old</title><link>http://old.example/</link><language>en</language>
<item><title>Only</title><link>http://old.example/1</link></item></channel></rss>";
		/// <summary>
		/// An RSS 1.0 feed in which items sit beside the channel rather than inside it, and only
		/// the first item has a dc:creator.
		/// </summary>
		const string Rss10 = @"<?xml version='1.0'?><rdf:RDF xmlns:rdf='http://www.w3.org/1999/02/22-rdf-syntax-ns#' xmlns='http://purl.org/rss/1.0/' xmlns:dc='http://purl.org/dc/elements/1.1/'>
<channel rdf:about='http://rdf.example/'><title>Rdf</title><link>http://rdf.example/</link><description>r</description></channel>
<item rdf:about='http://rdf.example/1'><title>R1</title><link>http://rdf.example/1</link><dc:creator>Ann</dc:creator><dc:date>2026-12-01T10:00:00Z</dc:date></item>
<item rdf:about='http://rdf.example/2'><title>R2</title><link>http://rdf.example/2</link></item></rdf:RDF>";

		/// <summary>
		/// The indexer puts a new Page object at the path, so a LastModified set on an earlier page
		/// there is lost. The returned channel's placeholder title, "ch " plus the path, is
		/// expected to be replaced by the feed's own title once it is refreshed.
		/// </summary>
		private RssChannel Serve(string path, string body, bool gzip = false)
		{
			server.Pages[path] = new FeedServer.Page { Body = body, Gzip = gzip };
			return new RssChannel("ch " + path, server.Url(path), "", "");
		}

		/// <summary>
		/// WaitUntilDone blocks until the worker ends, so the assertions that follow see the
		/// finished channels. Completed and Failed are counted together and exactly one must fire.
		/// A feed that fails inside a refresh is expected to show up in that channel's LastError,
		/// not as a second end event.
		/// </summary>
		private static void Refresh(Subscriptions subs, RssChannel channel = null)
		{
			NewsWorker worker = channel == null ? new NewsWorker(null, subs, true) : new NewsWorker(null, subs, channel);
			int ends = 0;
			worker.Completed += delegate { ends++; };
			worker.Failed += delegate { ends++; };
			worker.Start();
			worker.WaitUntilDone();
			Assert.Equal(1, ends);
		}

		/// <summary>
		/// All channels go, in order, into one service named "News".
		/// </summary>
		private static Subscriptions Subs(params RssChannel[] channels)
		{
			Subscriptions subs = new Subscriptions();
			RssService service = new RssService("News");
			foreach (RssChannel c in channels)
				service.Channels.Add(c);
			subs.Services.Add(service);
			return subs;
		}

		/// <summary>
		/// All three formats are fetched in one refresh. The ttl of 15 in Rss20 is expected to
		/// become Every15Min. The second item has no link element, so its Link is "", while its
		/// CommentsLink comes from the comments element.
		/// </summary>
		[Fact]
		public void GetHeadlinesFillsChannelsOfEachFormat()
		{
			RssChannel two = Serve("/two.xml", Rss20), old = Serve("/old.xml", Rss091), rdf = Serve("/rdf.xml", Rss10);
			Refresh(Subs(two, old, rdf));

			Assert.Equal("", two.LastError);
			Assert.Equal("Two", two.Title);
			Assert.Equal(RssUtil.RssStandard.RSS_200, two.Format);
			Assert.Equal(RssChannel.PublishInterval.Every15Min, two.UpdateInterval);
			Assert.Contains("d &lt;script&gt;", two.ToHtml());                 // feed text is shown, not run
			Assert.Equal(2, two.Items.Count);
			RssItem first = (RssItem)two.Items[0], second = (RssItem)two.Items[1];
			Assert.Equal("First & best", first.Title);
			Assert.Equal("http://two.example/1", first.Link);
			Assert.Equal("", second.Link);
			Assert.Equal("http://two.example/c2", second.CommentsLink);

			Assert.Equal(RssUtil.RssStandard.RSS_091, old.Format);
			Assert.Equal("en", old.Language);
			Assert.Single(old.Items);

			Assert.Equal(RssUtil.RssStandard.RSS_100, rdf.Format);
			Assert.Equal("Rdf", rdf.Title);
			Assert.Equal(2, rdf.Items.Count);
			Assert.Equal("Ann", ((RssItem)rdf.Items[0]).DcCreator);
		}

		[Fact]
		public void GzipBodyIsUnpacked()
		{
			RssChannel channel = Serve("/gz.xml", Rss091, gzip: true);
			Refresh(Subs(channel), channel);
			Assert.Equal("", channel.LastError);
			Assert.Equal("Only", channel.Items[0].Title);

			// markup in a title fails the strict parse; the lenient retry unpacks the body again
			RssChannel marked = Serve("/marked.xml", Rss091.Replace("<title>Only</title>", "<title>A <b>bold</b> one</title>"), gzip: true);
			// The expected title "A bold one" shows that the tags are dropped and their text is
			// kept.
			Refresh(Subs(marked), marked);
			Assert.Equal("", marked.LastError);
			Assert.Equal("A bold one", marked.Items[0].Title);
		}

		/// <summary>
		/// The first refresh gets the full body, and the first item is then marked read before the
		/// same feed is fetched again.
		/// </summary>
		[Fact]
		public void NotModifiedKeepsItemsAndReadStateSurvivesRefresh()
		{
			RssChannel channel = Serve("/two.xml", Rss20);
			Subscriptions subs = Subs(channel);
			Refresh(subs, channel);
			((RssItem)channel.Items[0]).Unread = false;

			Refresh(subs, channel);                          // 304: nothing changes
			Assert.Equal(2, channel.Items.Count);

			// Moving LastModified a minute ahead makes the page newer than the one last fetched,
			// so the server sends the whole body. The count stays 2, so items are not added twice,
			// and each item keeps the read state it had.
			server.Pages["/two.xml"].LastModified = DateTime.UtcNow.AddMinutes(1);
			Refresh(subs, channel);                          // full body again
			Assert.Equal(2, channel.Items.Count);
			Assert.False(((RssItem)channel.Items[0]).Unread);
			Assert.True(((RssItem)channel.Items[1]).Unread);
		}

		[Fact]
		public void HttpErrorAndNonRssBodySetLastError()
		{
			// This channel is built directly rather than through Serve, so the server has no page
			// at its path and answers 404.
			RssChannel missing = new RssChannel("missing", server.Url("/none.xml"), "", "");
			RssChannel html = Serve("/page.html", "<html><body>no feed</body></html>");
			Refresh(Subs(missing, html));
			Assert.Contains("404", missing.LastError);
			Assert.Contains("does not recognize", html.LastError);
			Assert.Empty(html.Items);
		}

		private string TempFile(string name, string text = null)
		{
			// The GUID prefix keeps files from different runs apart. With no text, no file is
			// created, so an export writes a file that did not exist before.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name);
			if (text != null)
				File.WriteAllText(path, text);
			return path;
		}

		private static ArrayList Import(string path)
		{
			// The first argument is null here, as in every worker these tests build. Categories is
			// read only after WaitUntilDone has returned.
			ImportWorker worker = new ImportWorker(null, path);
			worker.Start();
			worker.WaitUntilDone();
			return worker.Categories;
		}

		[Fact]
		public void ImportReadsOpmlGroupsAndLooseChannels()
		{
			ArrayList categories = Import(TempFile(".opml", @"<opml version='1.0'><head><title>Mine</title></head><body>
<outline text='Tech'><outline text='A' xmlUrl='http://a.example/rss' htmlUrl='http://a.example/'/><outline text='Nested'><outline text='N' xmlUrl='http://n.example/rss'/></outline>
<outline title='B' xmlurl='http://b.example/rss'/></outline>
<outline text='Loose' xmlUrl='http://c.example/rss'/></body></opml>"));
			// There are two categories, Tech and the loose one, so the Nested outline does not
			// become a category of its own. B is read from a title attribute and a lowercase
			// xmlurl in place of text and xmlUrl. The loose channel lands in a category named
			// after the head title "Mine".
			Assert.Equal(2, categories.Count);
			RssService tech = (RssService)categories[0], loose = (RssService)categories[1];
			Assert.Equal("Tech", tech.Title);
			Assert.Equal(new[] { "A", "B" }, new[] { tech.Channels[0].Title, tech.Channels[1].Title });
			Assert.Equal("http://b.example/rss", tech.Channels[1].RssLink);
			Assert.Equal("Mine", loose.Title);
			Assert.Equal("http://c.example/rss", loose.Channels[0].RssLink);
		}

		[Fact]
		public void ImportReadsOcsDirectory()
		{
			ArrayList categories = Import(TempFile(".ocs", @"<?xml version='1.0'?>
<rdf:RDF xmlns:rdf='http://www.w3.org/1999/02/22-rdf-syntax-ns#' xmlns:ocs='http://alchemy.openjava.org/ocs/directory#' xmlns:dc='http://purl.org/metadata/dublin_core#'>
<rdf:description about='http://dir.example/'><dc:title>Directory</dc:title>
<rdf:description about='http://www.newsisfree.com/sources/info/42/'><dc:title>Nif channel</dc:title>
<rdf:description about='http://www.newsisfree.com/HPE/xml/feeds/42.xml'><ocs:format>http://my.netscape.com/rdf/simple/0.9/</ocs:format></rdf:description></rdf:description>
<rdf:description about='http://x.example/'><dc:title>X</dc:title><dc:description>x d</dc:description>
<rdf:description about='http://x.example/bad.xml'><ocs:format>text/plain</ocs:format></rdf:description>
<rdf:description about='http://x.example/rss.xml'><dc:language>de</dc:language><ocs:format>http://purl.org/rss/1.0/</ocs:format><ocs:updatePeriod>daily</ocs:updatePeriod><ocs:updateFrequency>2</ocs:updateFrequency></rdf:description></rdf:description>
</rdf:description></rdf:RDF>"));
			// The outer description becomes the one category. Each description inside it is a
			// channel, and the descriptions inside a channel give its feed links and formats.
			RssService dir = (RssService)Assert.Single(categories);
			Assert.Equal("Directory", dir.Title);
			RssChannel nif = (RssChannel)dir.Channels[0], x = (RssChannel)dir.Channels[1];
			// The id 42 is expected to come from the NewsIsFree info and feed URLs. With no update
			// period given, the interval stays None.
			Assert.Equal(42, nif.NewsIsFreeId);
			Assert.Equal(RssChannel.PublishInterval.None, nif.UpdateInterval);
			Assert.Equal("None", RssChannel.ToIntervalName(nif.UpdateInterval));
			// X offers two feeds. The text/plain one is passed over and the RSS 1.0 one is taken.
			// Its daily period with a frequency of 2 means 24 hours divided by 2, which gives
			// TwelveHours.
			Assert.Equal("http://x.example/rss.xml", x.RssLink);
			Assert.Equal(RssUtil.RssStandard.RSS_100, x.Format);
			Assert.Equal("de", x.Language);
			Assert.Equal(RssChannel.PublishInterval.TwelveHours, x.UpdateInterval);
		}

		/// <summary>
		/// For each format the file is read back by Import. The service title, the channel order
		/// and the channel descriptions must all survive the round trip.
		/// </summary>
		[Theory]
		[InlineData("OPML")]
		[InlineData("OCS")]
		public void ExportIsReadBackByImport(string format)
		{
			RssService service = new RssService("Exported");
			service.Channels.Add(new RssChannel("One", "http://one.example/rss", "http://one.example/", "first"));
			service.Channels.Add(new RssChannel("Two", "http://two.example/rss", "http://two.example/", "second"));
			string path = TempFile("." + format.ToLower());
			ExportWorker worker = new ExportWorker(null, new ArrayList { service }, path, format, "My feeds");
			worker.Start();
			worker.WaitUntilDone();

			RssService back = (RssService)Assert.Single(Import(path));
			Assert.Equal("Exported", back.Title);
			Assert.Equal(2, back.Channels.Count);
			Assert.Equal("http://two.example/rss", back.Channels[1].RssLink);
			Assert.Equal("second", back.Channels[1].Description);
		}

		[Fact]
		public void ExportThatCannotBeWrittenFails()
		{
			// The GUID-named folder is never created, so the file cannot be opened for writing.
			// The Failed event is expected to carry that DirectoryNotFoundException.
			string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "none.opml");
			ExportWorker worker = new ExportWorker(null, new ArrayList { new RssService("S") }, missing, "OPML", "t");
			Exception failure = null;
			worker.Failed += delegate(object s, ThreadExceptionEventArgs e) { failure = e.Exception; };
			worker.Start();
			worker.WaitUntilDone();
			Assert.IsType<DirectoryNotFoundException>(failure);
		}

		[Fact]
		public void WebSubscriptionRaisesAutoSubscribeWithParsedChannel()
		{
			Serve("/sub.xml", Rss091);
			// HttpWorker listens on a free local port. Its listener may not be up right after
			// Start, so the loop below retries a refused connection up to 50 times at 100 ms
			// intervals, about five seconds in all.
			int port = FeedServer.FreePort();
			HttpWorker worker = new HttpWorker(null, port);
			RssChannel got = null;
			ManualResetEvent raised = new ManualResetEvent(false);
			worker.AutoSubscribe += delegate(RssChannel c) { got = c; raised.Set(); };
			worker.Start();

			string answer = null;
			for (int i = 0; i < 50 && answer == null; i++)
			{
				try
				{
					using (TcpClient client = new TcpClient("127.0.0.1", port))
					{
						NetworkStream ns = client.GetStream();
						byte[] req = System.Text.Encoding.ASCII.GetBytes("GET /?url=" + server.Url("/sub.xml") + "&encoding=UTF-8 HTTP/1.0\r\n\r\n");
						ns.Write(req, 0, req.Length);
						// ReadToEnd returns only when the worker closes the connection. This fits
						// the HTTP/1.0 request, which asks for no keep-alive.
						answer = new StreamReader(ns).ReadToEnd();
					}
				}
				catch (SocketException) { Thread.Sleep(100); }
			}
			// The event is waited on separately because it may be raised after the answer has been
			// sent. Cancel comes only after that, so it cannot cut the subscription short.
			Assert.True(raised.WaitOne(10000));
			worker.Cancel();
			Assert.StartsWith("HTTP/1.0 200", answer);
			Assert.Contains("sent to NewsDesk", answer);
			// Title "Old" and one item show that the worker fetched and parsed the feed named in
			// the url parameter, not just the link.
			Assert.Equal("Old", got.Title);
			Assert.Equal(server.Url("/sub.xml"), got.RssLink);
			Assert.Single(got.Items);
		}

		[Fact]
		public void RssUtilDecodesEntitiesAndNamesEveryFormat()
		{
			// Named entities are decoded and &amp; becomes a bare ampersand. Passing true also
			// strips tags but keeps their text, and without it an unclosed tag is left as it was.
			Assert.Equal("caf\u00e9 \u2019 & x", RssUtil.Decode("caf&eacute; &rsquo; &amp; x"));
			Assert.Equal("\u00a0bold", RssUtil.Decode("&nbsp;<b>bold</b>", true));
			Assert.Equal("broken <b>", RssUtil.Decode("broken <b>"));
			Assert.Equal("Unrecognized", RssUtil.ToRssStandardName(RssUtil.RssStandard.Unrecognized));
		}

		[Fact]
		public void UnixTimeTakesTheOffsetOfThatDate()
		{
			// the README's test command runs in a zone with daylight saving time
			foreach (int time in new[] { 1782900000, 1796119200 })       // 1 July and 1 December 2026, 10:00 UTC
			{
				// The expected value comes from ToLocalTime, which applies the zone's offset for
				// that instant. In a zone with daylight saving time, the two dates therefore get
				// different offsets, and UnixTime must match both ways.
				DateTime local = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(time).ToLocalTime();
				Assert.Equal(local, UnixTime.ToDateTime(time));
				Assert.Equal(time, UnixTime.FromDateTime(local));
			}
		}
	}
}
