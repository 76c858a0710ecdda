// Stand-in for the Internet Explorer ActiveX control (AxSHDocVw, SHDocVw, mshtml), which is COM,
// Windows-only and a renderer. It is not rebuilt: this plain control loads the page, shows its text
// with the tags removed, and raises the events Obvenia.EmbeddedIE.WebBrowser handles.
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public class DWebBrowserEvents2_StatusTextChangeEvent
	{
		public string text;
		public DWebBrowserEvents2_StatusTextChangeEvent(string text) { this.text = text; }
	}

	public class DWebBrowserEvents2_NavigateComplete2Event
	{
		public object pDisp;
		public object uRL;
		public DWebBrowserEvents2_NavigateComplete2Event(object pDisp, object uRL) { this.pDisp = pDisp; this.uRL = uRL; }
	}

	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
		public object pDisp;
		public object uRL;
		public DWebBrowserEvents2_DocumentCompleteEvent(object pDisp, object uRL) { this.pDisp = pDisp; this.uRL = uRL; }
	}

	public class DWebBrowserEvents2_ProgressChangeEvent
	{
		public int progress;
		public int progressMax;
		public DWebBrowserEvents2_ProgressChangeEvent(int progress, int progressMax) { this.progress = progress; this.progressMax = progressMax; }
	}

	public delegate void DWebBrowserEvents2_StatusTextChangeEventHandler(object sender, DWebBrowserEvents2_StatusTextChangeEvent e);
	public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object sender, DWebBrowserEvents2_NavigateComplete2Event e);
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);
	public delegate void DWebBrowserEvents2_ProgressChangeEventHandler(object sender, DWebBrowserEvents2_ProgressChangeEvent e);

	public class AxWebBrowser : Control, ISupportInitialize
	{
		private readonly RichTextBox view = new RichTextBox();
		private mshtml.HTMLDocumentClass document;

		public event DWebBrowserEvents2_StatusTextChangeEventHandler StatusTextChange;
		public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
		public event DWebBrowserEvents2_ProgressChangeEventHandler ProgressChange;

		public AxWebBrowser()
		{
			view.ReadOnly = true;
			view.Dock = DockStyle.Fill;
			Controls.Add(view);
		}

		public AxHost.State OcxState { get; set; }
		/// <summary>
		/// Fixed false in this stub, whereas the ActiveX control reports true while a navigation is
		/// under way.
		/// </summary>
		public bool Busy { get { return false; } }
		public object Document { get { return document; } }

		public void BeginInit() { }
		public void EndInit() { }
		/// <summary>
		/// Empty in this stub, whereas the control's Stop cancels a pending navigation.
		/// </summary>
		public void Stop() { }

		/// <summary>
		/// The ActiveX control navigates asynchronously and uses the flags, target frame, post data
		/// and headers. This stub ignores those four arguments, and it loads the page and raises
		/// all four events before returning.
		/// </summary>
		public void Navigate(string url, ref object flags, ref object targetFrameName, ref object postData, ref object headers)
		{
			string html;
			try
			{
				if (url.StartsWith("http:") || url.StartsWith("https:"))
					using (WebClient client = new WebClient())
						html = client.DownloadString(url);
				else
					html = File.ReadAllText(url.StartsWith("file:") ? new Uri(url).LocalPath : url);
			}
			catch (Exception e)
			{
				html = "<title>Cannot open page</title>" + WebUtility.HtmlEncode(url + ": " + e.Message);
			}
			Match title = Regex.Match(html, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			document = new mshtml.HTMLDocumentClass(title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value.Trim()) : "");
			string text = Regex.Replace(html, "<(head|style|script)[^>]*>.*?</\\1>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			text = Regex.Replace(text, "<(br|/p|/div|/h\\d|/li|hr)[^>]*>", "\r\n", RegexOptions.IgnoreCase);
			text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
			view.Text = Regex.Replace(text.Trim(), "[ \t]*(\r?\n)+[ \t]*", "\r\n");

			if (ProgressChange != null)
				ProgressChange(this, new DWebBrowserEvents2_ProgressChangeEvent(100, 100));
			if (StatusTextChange != null)
				StatusTextChange(this, new DWebBrowserEvents2_StatusTextChangeEvent("Done"));
			if (NavigateComplete2 != null)
				NavigateComplete2(this, new DWebBrowserEvents2_NavigateComplete2Event(this, url));
			if (DocumentComplete != null)
				DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent(this, url));
		}
	}
}

namespace SHDocVw
{
	/// <summary>The browser's automation interface; nothing here calls it.</summary>
	public interface IWebBrowser2 { }
}

namespace mshtml
{
	public class HTMLDocumentClass
	{
		public HTMLDocumentClass(string title) { this.title = title; }
		public string title;
	}
}
