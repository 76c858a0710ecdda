/*
 * Builds a dialog with one tab for each of five option pages, where tab i gets titles[i], and
 * gives every page the same Preferences through the Preferences setter. OK runs ValidatePage on
 * every page, then SavePage in tab order.
 */
using System;
using System.Windows.Forms;
using Rss.Model;

namespace Rss.View
{
	/// <summary>
	/// The Options dialog: one tab a page. OK validates and saves every page and stays open when
	/// a page refuses; Cancel saves nothing.
	/// </summary>
	public class OptionsDialog : Form
	{
		private TabControl tabControl;
		private IOptionsPage[] pages;
		private Preferences prefs;

		public OptionsDialog()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.tabControl = new TabControl();
			this.pages = new IOptionsPage[] { new GeneralOptionsPage(), new ConnectionOptionsPage(),
				new NewsMenuOptionsPage(), new EmailOptionsPage(), new WebSubscribeOptionsPage() };
			string[] titles = { "General", "Connection", "NewsMenu", "Email", "Web Subscriptions" };
			this.tabControl.Dock = DockStyle.Fill;
			this.tabControl.Name = "tabControl";
			for (int i = 0; i < pages.Length; i++)
			{
				TabPage tab = new TabPage(titles[i]);
				Control page = (Control)pages[i];
				page.Dock = DockStyle.Fill;
				tab.Controls.Add(page);
				this.tabControl.TabPages.Add(tab);
			}
			Panel buttons = new Panel();
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 36;
			Button ok = new Button(), cancel = new Button();
			ok.Text = "OK";
			ok.Name = "okButton";
			ok.Click += new EventHandler(this.OnOk);
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			ok.Dock = cancel.Dock = DockStyle.Right;
			buttons.Controls.Add(ok);
			buttons.Controls.Add(cancel);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(buttons);
			this.CancelButton = cancel;
			this.ClientSize = new System.Drawing.Size(420, 340);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = this.MinimizeBox = this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Options";
		}

		public Preferences Preferences
		{
			get { return prefs; }
			set
			{
				prefs = value;
				foreach (IOptionsPage page in pages)
					page.Preferences = value;
			}
		}

		private void OnOk(object sender, EventArgs e)
		{
			foreach (IOptionsPage page in pages)
				page.ValidatePage();
			for (int i = 0; i < pages.Length; i++)
			{
				// Pages before the refusing one have already saved into prefs. Leaving
				// DialogResult unset keeps the dialog open on the refusing tab.
				if (!pages[i].SavePage())
				{
					tabControl.SelectedIndex = i;
					return;
				}
			}
			DialogResult = DialogResult.OK;
		}
	}
}
