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
				Assert.Equal(new object[] { "Files Space", "Team Space" }, new[] { spaces.Items[0].ToString(), spaces.Items[1].ToString() });
				spaces.SelectedIndex = 1;
				typeof(SendToGrooveDialog).GetMethod("OnSpaceChanged", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { spaces, EventArgs.Empty });
				Assert.Equal("News Discussion", Find<ComboBox>(dialog, "cbDiscussion").Text);
				Assert.Equal("Big news", Find<TextBox>(dialog, "tbSubject").Text);

				Find<Button>(dialog, "btnSend").PerformClick();
				string posted = (string)Assert.Single(groove.Posted);
				Assert.StartsWith("/GWS/Groove/1.0/Discussion/team/news|Big news|Big news", posted);
				Assert.Contains("The whole story", posted);
			}
		}

		[Fact]
		public void SpaceWithoutDiscussionDisablesSend()
		{
			using (SendToGrooveDialog dialog = new SendToGrooveDialog(new RssChannel("c"), new RssItem("t", "", "")))
			{
				dialog.Show();
				ComboBox spaces = Find<ComboBox>(dialog, "cbSpace");
				Assert.Equal("Files Space", spaces.Text);
				Assert.False(Find<Button>(dialog, "btnSend").Enabled);
				Assert.Equal("None found", Find<ComboBox>(dialog, "cbDiscussion").Text);
			}
		}
	}
}
