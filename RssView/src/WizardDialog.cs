/*
 * A wizard form that hosts one WizardPage on each tab of a tab control the user can't freely
 * switch. On load each page gets the shared WizardState and the first page is shown. Back and Next
 * move one tab at a time through ShowPage, which refreshes the target page before selecting it.
 * Next on the last page sets IsFinished and closes with OK. The buttons follow the current page's
 * AllowBack, AllowNext and NextButtonLabel, refreshed after each page change and on every
 * Application.Idle.
 */
using System;
using System.Windows.Forms;

namespace Rss.View
{
	/// <summary>
	/// A dialog that steps through the WizardPages on the tabs of its tabControl with Back,
	/// Next/Finish and Cancel buttons.
	/// </summary>
	public class WizardDialog : Form
	{
		/// <summary>State shared by the pages; derived wizards put their own subclass here.</summary>
		public class WizardState
		{
			private bool isFinished;

			public bool IsFinished
			{
				get { return isFinished; }
				set { isFinished = value; }
			}
		}

		protected DisabledTabControl tabControl;
		/// <summary>
		/// A derived wizard that puts its own state here must do so before OnLoad, which hands this
		/// object to every page.
		/// </summary>
		protected WizardState _wizardState;
		private Panel buttonPanel;
		private Button backButton;
		private Button nextButton;
		private Button cancelButton;
		private bool allowTabSelect = true;
		/// <summary>
		/// True only while ShowPage selects a tab, so OnTabSelecting lets that change through even
		/// when AllowTabSelect is false.
		/// </summary>
		private bool changingPage;

		public WizardDialog()
		{
			_wizardState = new WizardState();
			tabControl = new DisabledTabControl();
			tabControl.Dock = DockStyle.Fill;
			tabControl.Selecting += new TabControlCancelEventHandler(OnTabSelecting);
			backButton = new Button();
			backButton.Name = "backButton";
			backButton.Text = "< &Back";
			backButton.Click += new EventHandler(OnBack);
			nextButton = new Button();
			nextButton.Name = "nextButton";
			nextButton.Click += new EventHandler(OnNext);
			cancelButton = new Button();
			cancelButton.Name = "cancelButton";
			cancelButton.Text = "Cancel";
			cancelButton.DialogResult = DialogResult.Cancel;
			buttonPanel = new Panel();
			buttonPanel.Dock = DockStyle.Bottom;
			buttonPanel.Height = 36;
			foreach (Button b in new Button[] { backButton, nextButton, cancelButton })
			{
				b.Dock = DockStyle.Right;
				buttonPanel.Controls.Add(b);
			}
			Controls.Add(tabControl);
			Controls.Add(buttonPanel);
			CancelButton = cancelButton;
			MinimizeBox = false;
			MaximizeBox = false;
			Text = "Add Channels";
			// Application.Idle is static and would hold this form and keep calling UpdateButtons
			// after disposal, so Dispose removes the handler.
			Application.Idle += new EventHandler(OnIdle);
		}

		/// <summary>Whether the user may pick a page by its tab.</summary>
		public bool AllowTabSelect
		{
			get { return allowTabSelect; }
			set { allowTabSelect = value; }
		}

		protected WizardPage CurrentPage
		{
			get { return PageAt(tabControl.SelectedIndex); }
		}

		private WizardPage PageAt(int index)
		{
			// An index outside the tabs gives null, for example -1 when no tab is selected; so
			// does a tab holding no WizardPage.
			if (index < 0 || index >= tabControl.TabPages.Count)
				return null;
			foreach (Control c in tabControl.TabPages[index].Controls)
				if (c is WizardPage)
					return (WizardPage)c;
			return null;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Every tab must hold a WizardPage, since a null from PageAt would throw here.
			for (int i = 0; i < tabControl.TabPages.Count; i++)
				PageAt(i).SetState(_wizardState);
			// Needs at least one tab for the same reason.
			ShowPage(0);
		}

		protected override void Dispose(bool disposing)
		{
			// A new delegate for the same method and target compares equal, so this removes the
			// one added in the constructor.
			Application.Idle -= new EventHandler(OnIdle);
			base.Dispose(disposing);
		}

		private void ShowPage(int index)
		{
			// The page refreshes from the shared state before it becomes visible.
			PageAt(index).UpdatePage();
			changingPage = true;
			tabControl.SelectedIndex = index;
			changingPage = false;
			UpdateButtons();
		}

		private void OnTabSelecting(object sender, TabControlCancelEventArgs e)
		{
			if (!allowTabSelect && !changingPage)
				e.Cancel = true;
		}

		private void OnIdle(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		/// <summary>The buttons follow the current page, which may change AllowNext while it works.</summary>
		private void UpdateButtons()
		{
			WizardPage page = CurrentPage;
			if (page == null)
				return;
			// Decides the default label: with 3 tabs, index 2 gives Finish and indexes 0 and 1
			// give Next.
			bool last = tabControl.SelectedIndex == tabControl.TabPages.Count - 1;
			// Back stays disabled on the first page whatever the page's AllowBack says, so OnBack
			// never asks for index -1.
			backButton.Enabled = tabControl.SelectedIndex > 0 && page.AllowBack;
			nextButton.Enabled = page.AllowNext;
			// A non-empty NextButtonLabel from the page overrides both defaults.
			nextButton.Text = page.NextButtonLabel != null && page.NextButtonLabel != string.Empty
				? page.NextButtonLabel : (last ? "&Finish" : "&Next >");
		}

		private void OnBack(object sender, EventArgs e)
		{
			ShowPage(tabControl.SelectedIndex - 1);
		}

		private void OnNext(object sender, EventArgs e)
		{
			WizardPage page = CurrentPage;
			// AllowNext is checked again because it can change between idle refreshes.
			// Short-circuiting means a page that fails ValidatePage is never saved, and a failed
			// save keeps the wizard on this page.
			if (!page.AllowNext || !page.ValidatePage() || !page.SavePage())
				return;
			if (tabControl.SelectedIndex == tabControl.TabPages.Count - 1)
			{
				// IsFinished is set on the shared state so the caller can tell a completed wizard
				// from a cancelled one.
				_wizardState.IsFinished = true;
				DialogResult = DialogResult.OK;
				Close();
			}
			else
				ShowPage(tabControl.SelectedIndex + 1);
		}
	}
}
