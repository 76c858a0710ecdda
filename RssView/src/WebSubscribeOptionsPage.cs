/*
 * Mirrors the four web-subscription settings of Preferences in four check boxes. Setting
 * Preferences loads the boxes, and SavePage writes them back and always accepts. The three
 * emulation boxes are enabled only while the accept box is checked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Rss.Model;

namespace Rss.View
{
	/// <summary>Options page for subscriptions that web pages send to NewsDesk.</summary>
	public class WebSubscribeOptionsPage : UserControl, IOptionsPage
	{
		Preferences prefs;
		private CheckBox checkAccept;
		private CheckBox checkAmphetaDesk;
		private CheckBox checkRadioUserLand;
		private CheckBox checkHeadlineViewer;

		public WebSubscribeOptionsPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.checkAccept = new CheckBox();
			this.checkAmphetaDesk = new CheckBox();
			this.checkRadioUserLand = new CheckBox();
			this.checkHeadlineViewer = new CheckBox();
			this.SuspendLayout();
			this.checkAccept.Text = "Accept subscriptions from web pages";
			this.checkAccept.Name = "checkAccept";
			this.checkAccept.SetBounds(16, 16, 320, 20);
			this.checkAccept.CheckedChanged += new EventHandler(this.OnAcceptChanged);
			this.checkAmphetaDesk.Text = "Emulate AmphetaDesk (port 8888)";
			this.checkAmphetaDesk.Name = "checkAmphetaDesk";
			this.checkAmphetaDesk.SetBounds(36, 44, 300, 20);
			this.checkRadioUserLand.Text = "Emulate Radio UserLand (port 5335)";
			this.checkRadioUserLand.Name = "checkRadioUserLand";
			this.checkRadioUserLand.SetBounds(36, 68, 300, 20);
			this.checkHeadlineViewer.Text = "Emulate HeadlineViewer (port 8900)";
			this.checkHeadlineViewer.Name = "checkHeadlineViewer";
			this.checkHeadlineViewer.SetBounds(36, 92, 300, 20);
			this.Controls.AddRange(new Control[] { checkAccept, checkAmphetaDesk, checkRadioUserLand, checkHeadlineViewer });
			this.Name = "WebSubscribeOptionsPage";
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
			// Before Preferences is set there is nothing to load, so the boxes keep their
			// defaults.
			if (prefs == null)
				return;
			checkAccept.Checked = prefs.WebSubscribe.AcceptWebSubscriptions;
			checkAmphetaDesk.Checked = prefs.WebSubscribe.EmulateAmphetaDesk;
			checkRadioUserLand.Checked = prefs.WebSubscribe.EmulateRadioUserLand;
			checkHeadlineViewer.Checked = prefs.WebSubscribe.EmulateHeadlineViewer;
			// Setting Checked raises CheckedChanged only when the value changes. With accept
			// already unchecked and false loaded, the emulation boxes would stay enabled, so the
			// handler is called directly to sync them.
			OnAcceptChanged(this, EventArgs.Empty);
		}

		public void ValidatePage()
		{
		}

		public bool SavePage()
		{
			// Disabled emulation boxes are still saved with whatever checked state they hold.
			prefs.WebSubscribe.AcceptWebSubscriptions = checkAccept.Checked;
			prefs.WebSubscribe.EmulateAmphetaDesk = checkAmphetaDesk.Checked;
			prefs.WebSubscribe.EmulateRadioUserLand = checkRadioUserLand.Checked;
			prefs.WebSubscribe.EmulateHeadlineViewer = checkHeadlineViewer.Checked;
			return true;
		}

		private void OnAcceptChanged(object sender, EventArgs e)
		{
			checkAmphetaDesk.Enabled = checkRadioUserLand.Enabled = checkHeadlineViewer.Enabled = checkAccept.Checked;
		}
	}
}
