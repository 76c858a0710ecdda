/*
 * Exercises the send-to-discussion dialog against a local server started on a free port from a
 * data file in the output folder, and stopped in Dispose. The dialog fills its account, space and
 * discussion combos in a cascade. The tests move that cascade by setting a combo's index and then
 * calling the dialog's non-public change handler by reflection. Send is enabled only while a
 * discussion is available.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Groove;
using Rss.Model;
using Xunit;

namespace NewsDesk.Tests
{
	public class GrooveTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own server on its own
		/// port.
		/// </summary>
		private readonly GrooveServer.Server groove = new GrooveServer.Server(FeedServer.FreePort(),
			Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "groove-data.xml"));

		public void Dispose() { groove.Stop(); }

		private static T Find<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		[Fact]
		public void SendPostsHeadlineToChosenDiscussion()
		{
			RssChannel channel = new RssChannel("Daily", "http://d.example/rss", "http://d.example/", "");
			RssItem item = new RssItem("Big news", "http://d.example/1", "The whole story");
			using (SendToGrooveDialog dialog = new SendToGrooveDialog(channel, item))
			{
				dialog.Show();
				Assert.Equal("Alice", Find<ComboBox>(dialog, "cbAccount").Text);
				ComboBox spaces = Find<ComboBox>(dialog, "cbSpace");
				// Spaces are listed in this order; only the second one, Team Space, has a
				// discussion.
				Assert.Equal(new object[] { "Files Space", "Team Space" }, new[] { spaces.Items[0].ToString(), spaces.Items[1].ToString() });
				Changed(dialog, "OnSpaceChanged", spaces, 1);
				Assert.Equal("News Discussion", Find<ComboBox>(dialog, "cbDiscussion").Text);
				Assert.Equal("Big news", Find<TextBox>(dialog, "tbSubject").Text);

				Find<Button>(dialog, "btnSend").PerformClick();
				// Send makes exactly one post. Its recorded string begins with the discussion path
				// and then the subject text twice, separated by '|', and the item's description
				// follows later in the string.
				string posted = (string)Assert.Single(groove.Posted);
				Assert.StartsWith("/GWS/Groove/1.0/Discussion/team/news|Big news|Big news", posted);
				Assert.Contains("The whole story", posted);
			}
		}

		/// <summary>
		/// Sets the new index and then runs the named private handler with the combo as sender, as
		/// a selection change would.
		/// </summary>
		private static void Changed(SendToGrooveDialog dialog, string handler, ComboBox combo, int index)
		{
			combo.SelectedIndex = index;
			// GetMethod returns null if no non-public instance method has that name, so a renamed
			// handler fails here with a NullReferenceException.
			typeof(SendToGrooveDialog).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { combo, EventArgs.Empty });
		}

		[Fact]
		public void NowhereToPostDisablesSend()
		{
			using (SendToGrooveDialog dialog = new SendToGrooveDialog(new RssChannel("c"), new RssItem("t", "", "")))
			{
				dialog.Show();
				ComboBox spaces = Find<ComboBox>(dialog, "cbSpace"), discussions = Find<ComboBox>(dialog, "cbDiscussion");
				Button send = Find<Button>(dialog, "btnSend");
				Assert.Equal("Files Space", spaces.Text);                // a space without a discussion
				Assert.False(send.Enabled);
				Assert.Equal("None found", discussions.Text);

				// Moving to the second space, which has a discussion, fills the discussion combo
				// and enables Send.
				Changed(dialog, "OnSpaceChanged", spaces, 1);
				Assert.True(send.Enabled);
				// Changing the account resets both lower combos to the placeholder and disables
				// Send again.
				Changed(dialog, "OnAccountChanged", Find<ComboBox>(dialog, "cbAccount"), 1);    // an account without local spaces
				Assert.Equal("None found", spaces.Text);
				Assert.Equal("None found", discussions.Text);
				Assert.False(send.Enabled);
			}

			// no Groove on this machine: its registry key is missing
			Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Groove Networks, Inc.\Groove\WebServices");
			using (SendToGrooveDialog dialog = new SendToGrooveDialog(new RssChannel("c"), new RssItem("t", "", "")))
			{
				dialog.Show();
				Assert.Equal("None found", Find<ComboBox>(dialog, "cbAccount").Text);
				Assert.False(Find<Button>(dialog, "btnSend").Enabled);
			}
		}
	}
}
