/*
 * A wizard page that runs the directory search each time it is shown and lists the matching
 * channels as check boxes. The search runs on the UI thread under a wait cursor, and Next stays
 * disabled unless channels came back. ValidatePage needs at least one checked channel, and
 * SavePage hands the checked ones to the wizard state as SelectedChannels.
 */
using System.Windows.Forms;
using Rss.Controller;
using Rss.Model;

namespace Rss.View
{
	/// <summary>
	/// Add Channel Wizard page that runs the search and lets the user check the channels to add.
	/// </summary>
	public class AcwSelectChannelsPage : WizardPage
	{
		private Label messageLabel;
		private CheckedListBox channelList;
		private ErrorProvider errorProvider;

		public AcwSelectChannelsPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.messageLabel = new Label();
			this.channelList = new CheckedListBox();
			this.errorProvider = new ErrorProvider();
			this.SuspendLayout();
			this.messageLabel.Dock = DockStyle.Top;
			this.messageLabel.Height = 36;
			this.messageLabel.Name = "messageLabel";
			this.channelList.CheckOnClick = true;
			this.channelList.Dock = DockStyle.Fill;
			this.channelList.Name = "channelList";
			this.errorProvider.ContainerControl = this;
			this.Controls.Add(this.channelList);
			this.Controls.Add(this.messageLabel);
			this.Name = "AcwSelectChannelsPage";
			this.ResumeLayout(false);
		}

		protected internal override void UpdatePage()
		{
			ChannelDirectory directory = ((AddChannelWizard.AcwState)_state).Directory;
			channelList.Items.Clear();
			errorProvider.SetError(channelList, "");
			Cursor.Current = Cursors.WaitCursor;
			// Search blocks this thread until it returns a result code, which the switch below
			// turns into the message shown.
			ChannelDirectory.SearchResult result = directory.Search();
			Cursor.Current = Cursors.Default;
			switch (result)
			{
				case ChannelDirectory.SearchResult.Success:
					foreach (RssChannel channel in directory.GetMatchingChannels())
						channelList.Items.Add(channel);
					messageLabel.Text = channelList.Items.Count == 0
						? "No channels match your search. Go back and change it."
						: "Check the channels you want to add.";
					break;
				case ChannelDirectory.SearchResult.InvalidId:
					messageLabel.Text = "NewsIsFree does not know your user name. Check your account settings.";
					break;
				case ChannelDirectory.SearchResult.InvalidPassword:
					messageLabel.Text = "NewsIsFree did not accept your password. Check your account settings.";
					break;
				default:
					messageLabel.Text = "The search failed. Check your connection and try again.";
					break;
			}
			// Next is allowed only when the list has entries, so a failed or empty search cannot
			// move the wizard forward.
			AllowNext = channelList.Items.Count > 0;
		}

		protected internal override bool ValidatePage()
		{
			if (channelList.CheckedItems.Count == 0)
			{
				errorProvider.SetError(channelList, "Check at least one channel");
				return false;
			}
			return true;
		}

		protected internal override bool SavePage()
		{
			RssEntityCollection selected = new RssEntityCollection();
			foreach (RssChannel channel in channelList.CheckedItems)
				selected.Add(channel);
			((AddChannelWizard.AcwState)_state).SelectedChannels = selected;
			return true;
		}
	}
}
