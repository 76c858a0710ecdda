using System.IO;
using System.Windows.Forms;
using Rss.Model;
using Xunit;

namespace NewsDesk.Tests
{
	public class WebBrowserTests
	{
		[Fact]
		public void RenderHtmlShowsHeadlineAndGotoUrlReportsAddress()
		{
			using (Form form = new Form())
			{
				Obvenia.EmbeddedIE.WebBrowser browser = new Obvenia.EmbeddedIE.WebBrowser();
				browser.Dock = DockStyle.Fill;
				form.Controls.Add(browser);
				form.Show();

				RssChannel channel = new RssChannel("Daily", "http://d.example/rss", "http://d.example/", "");
				RssItem item = new RssItem("Big &amp; bold news", "http://d.example/1", "<p>The <b>whole</b> story</p>");
				browser.RenderHtml(item.ToHtml(channel));
				string shown = browser.Controls[0].Controls[0].Text;
				Assert.Contains("Big &amp; bold news", shown);
				Assert.Contains("The whole story", shown);
				Assert.DoesNotContain("<b>", shown);

				string page = Path.Combine(Path.GetTempPath(), "nd-page.htm");
				File.WriteAllText(page, "<html><head><title>T</title></head><body>Local page</body></html>");
				string reported = null;
				browser.NavigationComplete += delegate(object s, Obvenia.EmbeddedIE.NavigationEventArgs e) { reported = e.Url; };
				browser.GotoUrl(page);
				Assert.Equal(page, reported);
				Assert.Equal("Local page", browser.Controls[0].Controls[0].Text);
			}
		}
	}
}
