/*
 * Hosts the Internet Explorer ActiveX browser inside a Windows Forms control and re-raises its
 * status, progress and navigation events as .NET events. RenderHtml wraps the given HTML in a
 * fixed page head with inline styles and writes it to this instance's temp file. It then loads the
 * page by navigating the browser to that file. Navigation reports for that file are held back from
 * the host, while status and progress are passed on for every load.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using mshtml;
using SHDocVw;
using Obvenia.EmbeddedIE;

namespace Obvenia.EmbeddedIE
{
	#region WebBrowser control class
	public class WebBrowser : System.Windows.Forms.UserControl
	{
		const string IEBlankDocument="about:blank";
		const string FontStartTag="<font size=\"2\" face=\"Arial\">";
		const string FontEndTag="</font>";

		// Delegates and events for Progress and Status changes

		public delegate void ProgressEventHandler(object sender, ProgressEventArgs args);
		public event ProgressEventHandler ProgressChanged;

		public delegate void StatusEventHandler(object sender, StatusEventArgs args);
		public event StatusEventHandler StatusChanged;

		public delegate void NavigationEventHandler(object sender, NavigationEventArgs args);
		public event NavigationEventHandler NavigationComplete;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set from the first document the browser finishes loading (see OnDocumentComplete) and
		/// not updated afterwards.
		/// </summary>
		string templateTitle;

		// Each control writes its pages to a file of its own in the temp folder.
		readonly string tempPage=Path.Combine(Path.GetTempPath(), "temp" + Guid.NewGuid().ToString("N") + ".htm");

        /// <summary>
        /// Does all loading and rendering; it fills the control, and its events are wired to the
        /// handlers below in InitializeComponent.
        /// </summary>
        private AxSHDocVw.AxWebBrowser browser;
        private ContextMenu contextMenu1;


		public WebBrowser()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(WebBrowser));
            this.browser = new AxSHDocVw.AxWebBrowser();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            ((System.ComponentModel.ISupportInitialize)(this.browser)).BeginInit();
            this.SuspendLayout();
            // 
            // browser
            // 
            this.browser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.browser.Enabled = true;
            this.browser.Location = new System.Drawing.Point(0, 0);
            this.browser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("browser.OcxState")));
            this.browser.Size = new System.Drawing.Size(304, 208);
            this.browser.TabIndex = 0;
            this.browser.StatusTextChange += new AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEventHandler(this.browser_StatusTextChange);
            this.browser.NavigateComplete2 += new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(this.browser_NavigateComplete2);
            this.browser.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.OnDocumentComplete);
            this.browser.ProgressChange += new AxSHDocVw.DWebBrowserEvents2_ProgressChangeEventHandler(this.browser_ProgressChange);
            // 
            // WebBrowser
            // 
            this.Controls.Add(this.browser);
            this.Name = "WebBrowser";
            this.Size = new System.Drawing.Size(304, 208);
            this.Load += new System.EventHandler(this.OnLoad);
            ((System.ComponentModel.ISupportInitialize)(this.browser)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Always returns true; errors while writing the file or starting navigation surface as
		/// exceptions, not as a false result.
		/// </summary>
		public bool RenderHtml(string html)
		{
			GotoUrl(WriteToFile(html));
			return true;
		}

		string WriteToFile(string html)
		{
			// Every call of this control writes to its own file, so each RenderHtml replaces the
			// page shown by the previous one.
			StreamWriter writer=new StreamWriter(tempPage);

			writer.WriteLine("<!DOCTYPE html PUBLIC '-//W3C//DTD XHTML 1.0 Transitional//EN'\r\n" +
				"\t\t\t\t'http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd'>\r\n" +
				"\t\t\t\t<html xmlns='http://www.w3.org/1999/xhtml' lang='en'>\r\n" +
				"\t\t\t\t<head>\r\n" +
				"\t\t\t\t\t<meta http-equiv='content-type' content='text/html;charset=UTF-8'>");
			// The href is relative, so the browser looks for template.css beside the temp file in
			// the temp folder. The inline STYLE block is written after it, so its rules win over
			// equally specific rules from that sheet.
			writer.WriteLine("<link href='template.css' rel='stylesheet' type='text/css'>");
			writer.WriteLine("<STYLE>");
			writer.WriteLine("body, p, ul\r\n" +
				"\t\t\t\t\t{\r\n" +
				"\t\t\t\t\t\tcolor: #000000;\r\n" +
				"\t\t\t\t\t\tbackground-color: #fff;\r\n" +
				"\t\t\t\t\t\tfont: 12px Arial, san-serif;\r\n" +
				"\t\t\t\t\t\tclear: left;\r\n" +
				"\t\t\t\t\t\tcolor: #50555A;\r\n" +
				"\t\t\t\t\t\tmargin-top: 6px;\r\n" +
				"\t\t\t\t\t}\r\n" +
				"\r\n" +
				"\t\t\t\t\t.title\r\n" +
				"\t\t\t\t\t{\r\n" +
				"\t\t\t\t\t\tfont: 16px Arial, san-serif; \r\n" +
				"\t\t\t\t\t\tline-height: 20px; \r\n" +
				"\t\t\t\t\t\tcolor: #50555A;\r\n" +
				"\t\t\t\t\t\tfont-weight: bold;\r\n" +
				"\t\t\t\t\t\tmargin-bottom: 0em;\r\n" +
				"\t\t\t\t\t}\r\n" +
				"\r\n" +
				"\t\t\t\t\t.byline\r\n" +
				"\t\t\t\t\t{\r\n" +
				"\t\t\t\t\t\tfont: 90% Verdana, Arial, san-serif;\r\n" +
				"\t\t\t\t\t\tfont-weight: bold;\r\n" +
				"\t\t\t\t\t\tline-height: 100%; \r\n" +
				"\t\t\t\t\t\tcolor: blue;\r\n" +
				"\t\t\t\t\t\tmargin-top: 0em;\r\n" +
				"\t\t\t\t\t\tmargin-bottom: 0em;\r\n" +
				"\t\t\t\t\t}\r\n" +
				"\r\n" +
				"\t\t\t\t\ta.title:visited { background-color: transparent }\r\n" +
				"\t\t\t\t\ta.title:link { background-color: transparent }\r\n" +
				"\t\t\t\t\ta.title:hover { text-decoration: underline; background-color: transparent }\r\n" +
				"\t\t\t\t\ta.title { color: #50555A; font-weight: bold; text-decoration: none }\r\n" +
				"\r\n" +
				"\t\t\t\t\ta.byline:visited { background-color: transparent }\r\n" +
				"\t\t\t\t\ta.byline:link { background-color: transparent }\r\n" +
				"\t\t\t\t\ta.byline:hover { text-decoration: underline; background-color: transparent }\r\n" +
				"\t\t\t\t\ta.byline { color: blue; font-weight: bold; text-decoration: none }");

            writer.WriteLine("</STYLE>");
            writer.WriteLine("</HEAD>");
            writer.WriteLine("<BODY bgcolor='#ffffff'>");
            // The caller's HTML is inserted as-is with no escaping, so it should be body content
            // rather than a whole document.
            writer.WriteLine(html);
            writer.WriteLine("</BODY>");
            writer.Flush();
            writer.Close();

			return tempPage;
		}

		public void GotoUrl(string strURL)
		{
			// Navigate takes its flags, target frame, post data and headers by reference; passing
			// the same null object leaves them all unset.
			object Empty = null;

			// Stop the control if we're busy
			if(browser.Busy)
				browser.Stop();

			browser.Navigate(strURL, ref Empty, ref Empty, ref Empty, ref Empty);
		}

		private void OnLoad(object sender, System.EventArgs e)
		{

		}

		private void OnDocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			// Unhooking on the first call means only the first completed document sets
			// templateTitle; later renders and navigations leave it unchanged.
			browser.DocumentComplete -= new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.OnDocumentComplete);
			HTMLDocumentClass document = (HTMLDocumentClass)browser.Document;
			templateTitle=document.title;
		}

		private void browser_NavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e)
		{	
			// The browser passes the address as an object, and it is cast to string before being
			// wrapped.
			OnNavigationComplete(new NavigationEventArgs((String)e.uRL));
		}

		private void browser_StatusTextChange(object sender, AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEvent e)
		{
			OnStatusChanged(new StatusEventArgs(e.text));
		}

		private void browser_ProgressChange(object sender, AxSHDocVw.DWebBrowserEvents2_ProgressChangeEvent e)
		{
			// Both values are passed through unscaled, so listeners compute any percentage
			// themselves; for example, Current 50 of Max 200 is 25%.
			OnProgressChanged(new ProgressEventArgs(e.progress, e.progressMax));
		}

		private void OnStatusChanged(StatusEventArgs sea)
		{
			if(this.StatusChanged != null)
				this.StatusChanged(this, sea);
		}

		protected void OnProgressChanged(ProgressEventArgs pea)
		{
			if(this.ProgressChanged != null)
				this.ProgressChanged(this, pea);
		}

		protected void OnNavigationComplete(NavigationEventArgs nea)
		{
			// Navigations to the temp file written by WriteToFile are not reported, so hosts only
			// hear about real addresses.
			if(this.NavigationComplete != null && !nea.Url.EndsWith(Path.GetFileName(tempPage))) {
				this.NavigationComplete(this, nea);
			}		
		}
	}
	#endregion

	#region ProgressEventArgs class
	/// <summary>
	/// Holds one progress report; Current and Max are copied from the browser event and cannot
	/// change afterwards.
	/// </summary>
	public class ProgressEventArgs : EventArgs
	{
		public readonly int Current;
		public readonly int Max;

		public ProgressEventArgs(int current, int max)
		{
			this.Current = current;
			this.Max = max;
		}
	}
	#endregion

	#region NavigationEventArgs class
	public class NavigationEventArgs : EventArgs
	{
		public readonly string Url;

		public NavigationEventArgs(string url)
		{
			this.Url = url;
		}
	}
	#endregion

	#region StatusEventArgs class
	public class StatusEventArgs : EventArgs
	{
		public readonly string Text;

		public StatusEventArgs(string text)
		{
			this.Text = text;
		}
	}
	#endregion
}
