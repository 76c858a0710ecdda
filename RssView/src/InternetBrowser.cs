using System;
using System.Diagnostics;
using System.Windows.Forms;
using Rss.Model;

namespace Rss.View
{
	/// <summary>
	/// Opens web addresses in the desktop's default browser, or in NewsDesk's own browser window
	/// when the preferences ask for it.
	/// </summary>
	public class InternetBrowser
	{
		private static Form window;
		private static Obvenia.EmbeddedIE.WebBrowser browser;

		private InternetBrowser() { }

		public static bool Open(string url)
		{
			if (url == null || url.Trim() == string.Empty)
				return false;
			try
			{
				// On Unix desktops the default browser is reached through xdg-open.
				if (Environment.OSVersion.Platform == PlatformID.Unix)
					Process.Start(new ProcessStartInfo("xdg-open", "\"" + url.Replace("\"", "%22") + "\"") { UseShellExecute = false });
				else
					Process.Start(url);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static bool Open(Preferences prefs, string url)
		{
			if (!prefs.General.UseInternalWebBrowser)
				return Open(url);
			if (url == null || url.Trim() == string.Empty)
				return false;
			if (window == null || window.IsDisposed || !prefs.General.ReuseWebBrowser)
			{
				window = new Form();
				window.Size = new System.Drawing.Size(700, 500);
				browser = new Obvenia.EmbeddedIE.WebBrowser();
				browser.Dock = DockStyle.Fill;
				window.Controls.Add(browser);
			}
			window.Text = url + " - NewsDesk";
			window.Show();
			window.Activate();
			browser.GotoUrl(url);
			return true;
		}
	}
}
