/*
 * An options page for the general preferences: automatic refresh and its interval, the built-in
 * browser and whether it is reused, navigation with the Space key, and relative ages. UpdatePage
 * copies the preferences into the controls and SavePage copies them back. OnCheckChanged keeps
 * each dependent control enabled only while the check box it depends on is ticked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Rss.Model;

namespace Rss.View
{
	/// <summary>Options page for refreshing, the web browser and reading.</summary>
	public class GeneralOptionsPage : UserControl, IOptionsPage
	{
		Preferences prefs;
		private CheckBox checkRefresh;
		private ComboBox comboInterval;
		private CheckBox checkInternalBrowser;
		private CheckBox checkReuseBrowser;
		private CheckBox checkSpaceNextUnread;
		private CheckBox checkRelativeAge;

		public GeneralOptionsPage()
		{
			InitializeComponent();
			// UpdatePage and SavePage cast between combo index and NewsRefreshInterval, so this
			// names list must follow the enumeration's order.
			comboInterval.Items.AddRange(GeneralPrefs.NewsRefreshIntervalNames);
		}

		private void InitializeComponent()
		{
			this.checkRefresh = new CheckBox();
			this.comboInterval = new ComboBox();
			this.checkInternalBrowser = new CheckBox();
			this.checkReuseBrowser = new CheckBox();
			this.checkSpaceNextUnread = new CheckBox();
			this.checkRelativeAge = new CheckBox();
			this.SuspendLayout();
			this.checkRefresh.Text = "Get new headlines every:";
			this.checkRefresh.Name = "checkRefresh";
			this.checkRefresh.SetBounds(16, 16, 170, 20);
			this.checkRefresh.CheckedChanged += new EventHandler(this.OnCheckChanged);
			this.comboInterval.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboInterval.Name = "comboInterval";
			this.comboInterval.SetBounds(190, 14, 130, 21);
			this.checkInternalBrowser.Text = "Open web pages in NewsDesk's own browser window";
			this.checkInternalBrowser.Name = "checkInternalBrowser";
			this.checkInternalBrowser.SetBounds(16, 50, 330, 20);
			this.checkInternalBrowser.CheckedChanged += new EventHandler(this.OnCheckChanged);
			this.checkReuseBrowser.Text = "Reuse that window";
			this.checkReuseBrowser.Name = "checkReuseBrowser";
			this.checkReuseBrowser.SetBounds(36, 74, 310, 20);
			this.checkSpaceNextUnread.Text = "The Space key selects the next unread headline";
			this.checkSpaceNextUnread.Name = "checkSpaceNextUnread";
			this.checkSpaceNextUnread.SetBounds(16, 108, 330, 20);
			this.checkRelativeAge.Text = "Show the age of headlines (for example, 5 minutes ago)";
			this.checkRelativeAge.Name = "checkRelativeAge";
			this.checkRelativeAge.SetBounds(16, 132, 330, 20);
			this.Controls.AddRange(new Control[] { checkRefresh, comboInterval, checkInternalBrowser, checkReuseBrowser, checkSpaceNextUnread, checkRelativeAge });
			this.Name = "GeneralOptionsPage";
			this.Size = new System.Drawing.Size(344, 192);
			this.ResumeLayout(false);
		}

		[Browsable(false)]
		public Preferences Preferences
		{
			get { return prefs; }
			set
			{
				prefs = value;
				UpdatePage();
			}
		}

		public void UpdatePage()
		{
			if (prefs == null)
				return;
			checkRefresh.Checked = prefs.General.RefreshAutomatically;
			comboInterval.SelectedIndex = (int)prefs.General.RefreshInterval;
			checkInternalBrowser.Checked = prefs.General.UseInternalWebBrowser;
			checkReuseBrowser.Checked = prefs.General.ReuseWebBrowser;
			checkSpaceNextUnread.Checked = prefs.General.SpaceKeySelectsNextUnread;
			checkRelativeAge.Checked = prefs.General.ShowRelativeAge;
			// Called directly because setting Checked to an unchanged value raises no
			// CheckedChanged, which would leave the dependent controls' states stale.
			OnCheckChanged(this, EventArgs.Empty);
		}

		public void ValidatePage()
		{
		}

		public bool SavePage()
		{
			prefs.General.RefreshAutomatically = checkRefresh.Checked;
			prefs.General.RefreshInterval = (GeneralPrefs.NewsRefreshInterval)comboInterval.SelectedIndex;
			prefs.General.UseInternalWebBrowser = checkInternalBrowser.Checked;
			prefs.General.ReuseWebBrowser = checkReuseBrowser.Checked;
			prefs.General.SpaceKeySelectsNextUnread = checkSpaceNextUnread.Checked;
			prefs.General.ShowRelativeAge = checkRelativeAge.Checked;
			return true;
		}

		private void OnCheckChanged(object sender, EventArgs e)
		{
			comboInterval.Enabled = checkRefresh.Checked;
			checkReuseBrowser.Enabled = checkInternalBrowser.Checked;
		}
	}
}
