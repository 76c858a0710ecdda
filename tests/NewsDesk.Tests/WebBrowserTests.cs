/*
 * Exercises the embedded browser wrapper. RenderHtml hands each page to the hosted ActiveX control
 * as a file whose text and charset are checked, and GotoUrl raises NavigationComplete with the
 * address it was given.
 */
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Rss.Model;
using Xunit;

namespace NewsDesk.Tests
{
	public class WebBrowserTests
	{
		[Fact]
		public void RenderHtmlHandsOnPageAndGotoUrlReportsAddress()
		{
			using (Form form = new Form())
			{
				Obvenia.EmbeddedIE.WebBrowser browser = new Obvenia.EmbeddedIE.WebBrowser();
				browser.Dock = DockStyle.Fill;
				form.Controls.Add(browser);
				form.Show();
				string handed = null;
				((AxSHDocVw.AxWebBrowser)browser.Controls[0]).NavigateComplete2 += delegate(object s, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e) { handed = (string)e.uRL; };

				RssChannel channel = new RssChannel("Daily", "http://d.example/rss", "http://d.example/", "");
				RssItem item = new RssItem("Big &amp; bold news", "http://d.example/1", "<p>The <b>whole</b> story</p>");
				browser.RenderHtml(item.ToHtml(channel));
				Assert.Contains(item.ToHtml(channel), File.ReadAllText(handed));     // the markup as given
				browser.RenderHtml("<p>caf\u00e9</p>");
				byte[] bytes = File.ReadAllBytes(handed);                               // read as its charset says
				// The declared charset is found by decoding the bytes as ASCII, and then the whole
				// file is decoded with that encoding, so the accented character must survive.
				string charset = Regex.Match(Encoding.ASCII.GetString(bytes), "charset=([\\w-]+)").Groups[1].Value;
				Assert.Contains("caf\u00e9", Encoding.GetEncoding(charset).GetString(bytes));

				string page = Path.Combine(Path.GetTempPath(), "nd-page.htm");
				File.WriteAllText(page, "<html><body>Local page</body></html>");
				string reported = null;
				// This handler is attached after both RenderHtml calls, so it only sees the
				// navigation started by GotoUrl.
				browser.NavigationComplete += delegate(object s, Obvenia.EmbeddedIE.NavigationEventArgs e) { reported = e.Url; };
				browser.GotoUrl(page);
				Assert.Equal(page, reported);
			}
		}
	}
}
