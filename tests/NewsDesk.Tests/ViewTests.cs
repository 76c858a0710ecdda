using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Obvenia.Windows.Forms;
using Rss.Model;
using Rss.View;
using Xunit;

namespace NewsDesk.Tests
{
	public class ViewTests : IDisposable
	{
		public void Dispose() { NewsIsFree.Account = new NewsIsFreeAccount(); }

		private static Subscriptions Subs()
		{
			Subscriptions subs = new Subscriptions();
			subs.Services.Add(new RssService("Existing"));
			return subs;
		}

		private static void Next(Form wizard) { Ui.Find<Button>(wizard, "nextButton").PerformClick(); }

		private static int Step(Form wizard) { return Ui.Find<TabControl>(wizard, "tabControl").SelectedIndex; }

		[Fact]
		public void WizardFromFileAddsPickedChannelsToNewCategory()
		{
			string opml = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".opml");
			File.WriteAllText(opml, "<opml><body><outline text='Tech'><outline text='Alpha' xmlUrl='http://a.example/rss'/>"
				+ "<outline text='Beta' xmlUrl='http://b.example/rss'/><outline text='Gamma news' xmlUrl='http://g.example/rss'/></outline>"
				+ "<outline text='Sport'><outline text='Ball' xmlUrl='http://ball.example/rss'/></outline></body></opml>");
			Subscriptions subs = Subs();
			using (AddChannelWizard wizard = new AddChannelWizard(subs, new Preferences(), (RssService)subs.Services[0]))
			{
				wizard.Show();
				AcwChooseSourcePage source = Ui.Find<AcwChooseSourcePage>(wizard, "acwChooseSourcePage1");
				Ui.Find<TextBox>(source, "fileText").Text = opml;
				typeof(AcwChooseSourcePage).GetMethod("ImportDirectory", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(source, new object[] { opml });
				Ui.PumpUntil(() => source.AllowNext);
				Next(wizard);

				Assert.Equal(1, Step(wizard));
				ComboBox categories = Ui.Find<ComboBox>(wizard, "categoryCombo");
				Assert.Equal(new[] { "Tech", "Sport" }, new[] { categories.Items[0].ToString(), categories.Items[1].ToString() });
				Ui.Find<TextBox>(wizard, "keywordsText").Text = "A";     // capital: still matches Alpha, Beta and Gamma
				Next(wizard);

				Assert.Equal(2, Step(wizard));
				CheckedListBox channels = Ui.Find<CheckedListBox>(wizard, "channelList");
				Assert.Equal(3, channels.Items.Count);
				channels.SetItemChecked(0, true);
				channels.SetItemChecked(2, true);
				Next(wizard);

				Assert.Equal(3, Step(wizard));
				Ui.Find<RadioButton>(wizard, "newRadio").Checked = true;
				Ui.Find<TextBox>(wizard, "newText").Text = "Picked";
				Next(wizard);

				Assert.Equal(DialogResult.OK, wizard.DialogResult);
				RssService updated = wizard.UpdatedService;
				Assert.Equal("Picked", updated.Title);
				Assert.Equal(new[] { "Alpha", "Gamma news" }, new[] { updated.Channels[0].Title, updated.Channels[1].Title });
				Assert.Same(updated, subs.Services[1]);
			}
		}

		[Fact]
		public void ShortKeywordKeepsWizardOnStepTwoAndCancelSavesNothing()
		{
			NewsIsFree.Account.Active = true;
			Subscriptions subs = Subs();
			using (AddChannelWizard wizard = new AddChannelWizard(subs, new Preferences(), null))
			{
				wizard.Show();
				Next(wizard);                                            // NewsIsFree source
				Assert.Equal(1, Step(wizard));
				Ui.Find<TextBox>(wizard, "keywordsText").Text = "ab";
				Next(wizard);
				Assert.Equal(1, Step(wizard));

				Ui.Find<Button>(wizard, "cancelButton").PerformClick();
				Assert.Null(wizard.UpdatedService);
				Assert.Single(subs.Services);
			}
		}

		[Fact]
		public void CommandManagerUpdatesInstancesAndMenuClickExecutes()
		{
			using (Form form = new Form())
			{
				MenuItem item = new MenuItem("Do");
				form.Menu = new MainMenu(new MenuItem[] { new MenuItem("File", new MenuItem[] { item }) });
				ToolBar toolBar = new ToolBar();
				ToolBarButton button = new ToolBarButton("Do");
				toolBar.Buttons.Add(button);
				form.Controls.Add(toolBar);

				bool allowed = true;
				int runs = 0;
				CommandManager manager = new CommandManager();
				manager.Commands.Add(new Command("CmdDo", delegate { runs++; }, delegate(Command c) { c.Enabled = allowed; }));
				manager.Commands["CmdDo"].CommandInstances.Add(new object[] { item, button });

				allowed = false;
				manager.ProcessUpdates();
				Assert.False(item.Enabled);
				Assert.False(button.Enabled);

				allowed = true;
				manager.ProcessUpdates();
				Assert.True(item.Enabled && button.Enabled);
				item.PerformClick();
				Assert.Equal(1, runs);
			}
		}
	}
}
